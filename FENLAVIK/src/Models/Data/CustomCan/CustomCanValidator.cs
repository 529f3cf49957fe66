/*
 * Produces one list of errors and warnings for each receive and each transmit message, in the same
 * order as the config's arrays. Validate passes each message to ValidateRx or ValidateTx. Both
 * skip disabled messages and disabled signals, and both call ValidateId and ValidateSignalShape
 * for the id range, reserved id, bit span, multiplier and float width checks. The caller supplies
 * resolveLink to test whether a channel id exists, and reservedIds for ids held by the OEM stream;
 * either may be null, which skips that check.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.Models.Data.CustomCan
{
    public class CustomCanMessageValidation
    {
        public List<string> Errors { get; } = new List<string>();
        public List<string> Warnings { get; } = new List<string>();
        /// <summary>
        /// Only errors decide validity; warnings, such as an unresolved transmit source channel,
        /// leave a message valid.
        /// </summary>
        public bool IsValid { get { return Errors.Count == 0; } }
    }

    /// <summary>
    /// Editor-side checks of a custom CAN configuration, per message: id range
    /// and reserved ids, transmit rate and trigger, and each enabled signal's
    /// bit span, multiplier and channel.
    /// </summary>
    public static class CustomCanValidator
    {
        /// <summary>
        /// Limits for 11-bit standard and 29-bit extended identifiers: 2047 and 536870911.
        /// </summary>
        public const uint MaxStandardId = 0x7FF;
        public const uint MaxExtendedId = 0x1FFFFFFF;
        /// <summary>
        /// Same 1-1000 range that Decode clamps stored transmit rates to.
        /// </summary>
        public const int MinFreqHz = 1;
        public const int MaxFreqHz = 1000;

        /// <summary>
        /// The output arrays match the config's message arrays in length and index.
        /// </summary>
        public static void Validate(CustomCanConfig config, Func<ushort, bool> resolveLink,
            ISet<uint> reservedIds, out CustomCanMessageValidation[] rx, out CustomCanMessageValidation[] tx)
        {
            rx = new CustomCanMessageValidation[config.RxMessages.Length];
            for (int i = 0; i < rx.Length; i++)
                rx[i] = ValidateRx(config.RxMessages[i], resolveLink, reservedIds);

            tx = new CustomCanMessageValidation[config.TxMessages.Length];
            for (int i = 0; i < tx.Length; i++)
                tx[i] = ValidateTx(config.TxMessages[i], resolveLink, reservedIds);
        }

        public static CustomCanMessageValidation ValidateRx(CustomCanRxMessage msg,
            Func<ushort, bool> resolveLink, ISet<uint> reservedIds)
        {
            CustomCanMessageValidation result = new CustomCanMessageValidation();
            // A disabled message yields an empty, valid result whatever its other fields hold.
            if (!msg.Enabled)
                return result;

            ValidateId(msg.CanId, msg.Extended, reservedIds, result);

            if (msg.MuxEnabled)
            {
                // Length is range-checked first so the span check only runs with 1-32 bits, and a
                // bad selector yields one error, not two.
                if (msg.MuxBitLength < 1 || msg.MuxBitLength > 32)
                    result.Errors.Add(string.Format("Mux selector length {0} is outside 1-32.", msg.MuxBitLength));
                else if (!CanBits.SpanValid(msg.MuxStartBit, msg.MuxBitLength, msg.BigEndian))
                    result.Errors.Add(string.Format("Mux selector at bit {0} length {1} does not fit the frame.", msg.MuxStartBit, msg.MuxBitLength));
            }

            for (int i = 0; i < msg.Signals.Length; i++)
            {
                CustomCanRxSignal sig = msg.Signals[i];
                if (!sig.Enabled)
                    continue;

                // Receive signals use the message-wide byte order, and only the Float32 format
                // triggers the 32-bit width rule.
                ValidateSignalShape(sig.StartBit, sig.BitLength, msg.BigEndian, sig.Mult,
                    sig.Format == CustomCanSignalFormat.Float32, i, result);

                // A destination of 0 is always an error, while existence is checked only when
                // resolveLink is given.
                if (sig.DstLinkId == 0)
                    result.Errors.Add(string.Format("Signal {0} has no target channel.", i + 1));
                else if (resolveLink != null && !resolveLink(sig.DstLinkId))
                    result.Errors.Add(string.Format("Signal {0} target channel {1} does not exist.", i + 1, sig.DstLinkId));
            }
            return result;
        }

        public static CustomCanMessageValidation ValidateTx(CustomCanTxMessage msg,
            Func<ushort, bool> resolveLink, ISet<uint> reservedIds)
        {
            CustomCanMessageValidation result = new CustomCanMessageValidation();
            if (!msg.Enabled)
                return result;

            ValidateId(msg.CanId, msg.Extended, reservedIds, result);

            if (msg.FreqHz < MinFreqHz || msg.FreqHz > MaxFreqHz)
                result.Errors.Add(string.Format("Rate {0} Hz is outside {1}-{2}.", msg.FreqHz, MinFreqHz, MaxFreqHz));

            // Periodic needs no trigger; any other value besides the two event-driven modes is
            // reported as unknown, and an event-driven mode with trigger 0 is an error.
            if (msg.Mode != CustomCanTxMode.Periodic)
            {
                if (msg.Mode != CustomCanTxMode.EventDrivenPeriodic && msg.Mode != CustomCanTxMode.EventDrivenOneShot)
                    result.Errors.Add("Unknown transmit mode.");
                else if (msg.TriggerLinkId == 0)
                    result.Errors.Add("Event-driven mode needs a trigger channel.");
                else if (resolveLink != null && !resolveLink(msg.TriggerLinkId))
                    result.Errors.Add(string.Format("Trigger channel {0} does not exist.", msg.TriggerLinkId));
            }

            for (int i = 0; i < msg.Signals.Length; i++)
            {
                CustomCanTxSignal sig = msg.Signals[i];
                if (!sig.Enabled)
                    continue;

                // Transmit signals carry their own byte order and are never treated as float32.
                ValidateSignalShape(sig.StartBit, sig.BitLength, sig.BigEndian, sig.Mult, false, i, result);

                // A source of 0 passes silently; an unresolved non-zero source only warns.
                if (sig.SrcLinkId != 0 && resolveLink != null && !resolveLink(sig.SrcLinkId))
                    result.Warnings.Add(string.Format("Signal {0} source channel {1} does not exist; its constant value is transmitted instead.", i + 1, sig.SrcLinkId));
            }
            return result;
        }

        static void ValidateId(uint canId, bool extended, ISet<uint> reservedIds, CustomCanMessageValidation result)
        {
            // Example: a standard id of 0x800 (2048) exceeds 0x7FF and is an error, while the same
            // id with Extended set passes.
            uint max = extended ? MaxExtendedId : MaxStandardId;
            if (canId > max)
                result.Errors.Add(string.Format("CAN ID 0x{0:X} is outside the {1} range (max 0x{2:X}).", canId, extended ? "extended" : "standard", max));

            // Reserved ids match on numeric value alone, whatever the Extended flag.
            if (reservedIds != null && reservedIds.Contains(canId))
                result.Errors.Add(string.Format("CAN ID 0x{0:X} is used by the selected OEM CAN stream.", canId));
        }

        static void ValidateSignalShape(int startBit, int bitLength, bool bigEndian, float mult,
            bool isFloat32, int index, CustomCanMessageValidation result)
        {
            if (!CanBits.SpanValid(startBit, bitLength, bigEndian))
                result.Errors.Add(string.Format("Signal {0} at bit {1} length {2} does not fit the frame.", index + 1, startBit, bitLength));

            // Zero, NaN and both infinities are rejected.
            if (mult == 0f || float.IsNaN(mult) || float.IsInfinity(mult))
                result.Errors.Add(string.Format("Signal {0} multiplier must be non-zero and finite.", index + 1));

            // Width is checked separately from span, so a float32 signal can produce both a span
            // error and this one.
            if (isFloat32 && bitLength != 32)
                result.Errors.Add(string.Format("Signal {0} is float32 and must be exactly 32 bits, not {1}.", index + 1, bitLength));
        }
    }
}

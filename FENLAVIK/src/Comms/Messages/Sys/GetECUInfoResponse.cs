/*
 * Decodes the ECU identity reply. The first byte is skipped and the rest is read as UTF-8 text
 * split on NUL characters. The first four pieces fill the name and version fields, and later
 * pieces may supply a UUID, a hexadecimal hash and a password-protection marker.
 */
using System;
using System.Text;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class GetECUInfoResponse : MessageResponse
    {
        public const string PW_PROT_FUNC = "PW";
        public string productName;
        public string modelName;
        public string version;
        public string ECUFwVersion;

        public string UUID;
        public UInt16 Hash;
        public bool HasHash;

        public bool PasswordProtectionFeature;


		public GetECUInfoResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.GetECUInfo, payload)
		{
			// An empty payload makes this length negative, so the allocation throws; fewer than
			// four pieces makes the indexing below throw.
			var raw = new byte[payload.Length - 1];
			Buffer.BlockCopy(payload, 1, raw, 0, payload.Length - 1);
            var content = System.Text.Encoding.UTF8.GetString(raw).Split('\0');
			productName = content[0];
			modelName = content[1];
			version = content[2];
			ECUFwVersion = content[3];

            // A NUL after the last field leaves one trailing empty piece, so five NUL-terminated
            // fields give six pieces: UUID is set, but the hash check needs seven.
            if (content.Length > 5)
            {
                UUID = content[4];
            }
            
            // Hash optional
            if (content.Length > 6 && !string.IsNullOrEmpty(content[5]))
            {
                // Parsed as base 16, so "1A2F" becomes 6703; non-hex text or a value above FFFF
                // throws.
                Hash = Convert.ToUInt16(content[5], 16);
                HasHash = true;
            }
            else
            {
                HasHash = false;
            }

            if (content.Length > 7 && (PW_PROT_FUNC.CompareTo(content[6]) == 0))
            {
                PasswordProtectionFeature = true;
            }
            else
            {
                PasswordProtectionFeature = false;
            }
        }

        public static object CommandIds { get; }

        public override T Accept<T>(IMessageVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

	}


}

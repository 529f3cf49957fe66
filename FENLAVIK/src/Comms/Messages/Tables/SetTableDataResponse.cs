/*
 * Decodes the echo of a partial table write. The element type is at byte 3 and an entry count at
 * bytes 4 and 5, followed by six-byte entries from byte 6, each a two-byte offset and one float.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class SetTableDataResponse : EntityMessageResponse
    {
        public ElementType ElemType { get; private set; }

        public int[] Offsets { get; private set; }
        public List<float[]> Values { get; private set;}
        public SetTableDataResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Tables, TablesCommand.SetDataAtOffsets, payload)
        {
            ElemType = (ElementType)payload[3];

            int size = BitConverter.ToUInt16(payload, 4);

            int currIdx = 6;

            Offsets = new int[size];
            Values = new List<float[]>(size);
            for (int i = 0; i < size; i++)
            {
                // Each entry holds exactly one float, so every Values array has length 1; with a
                // count of 2, the entries fill bytes 6 to 17 and need an 18-byte payload.
                float[] currSample = new float[1];

                Offsets[i] = BitConverter.ToUInt16(payload, currIdx);
                currIdx += 2;

                currSample[0] = BitConverter.ToSingle(payload, currIdx);
                currIdx += sizeof(float);

                Values.Add(currSample);
            }
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command + " " + Id;
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}

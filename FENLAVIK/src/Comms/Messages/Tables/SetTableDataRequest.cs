/*
 * Builds a partial write to one element of a table, pairing each offset with a chunk of floats.
 * The payload is the element byte, a two-byte chunk count, then for each chunk a two-byte offset
 * followed by the chunk's raw floats. Copies of the offsets and chunks are kept for ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class SetTableDataRequest : EntityMessageRequest
    {
        public ElementType elemType;
        public int[] Offsets;
        public List<float[]> Data;
        
        public SetTableDataRequest(TableModel table, ElementType elem, int[] offsets, List<float[]> data) : base(MessageType.REQ, MessageClass.Tables, TablesCommand.SetDataAtOffsets, table.Id)
        {
            elemType = elem;
            // ToArray and ToList copy the collections, but the float arrays inside Data are the
            // caller's own objects.
            Offsets = offsets.ToArray();
            Data = data.ToList();
			
			byte[] byteBuffer = new byte[1];
			var payLoad = new List<byte>(); 
            
            payLoad.Add((byte)elem);
            // Offsets and chunks must pair one to one, and this check runs before anything reaches
            // Payload.
            if (offsets.Length != data.Count)
            {
                throw new System.ArgumentException("Inconsistency between chunk sizes");
            }

            switch (elem)
            {
                case ElementType.INPUT_0:
                    table.Input0.ToArray();
                    break;
                case ElementType.INPUT_1:
                    table.Input1.ToArray();
                    break;
                case ElementType.OUTPUT:
                    table.Output.ToArray();
                    break;

                // For any other element type the constructor returns with Payload untouched,
                // although the fields above are already set.
                default:
                    return;
            }

            int size = offsets.Length;
            payLoad.AddRange(BitConverter.GetBytes((ushort)size));

            for (int i = 0; i < size; i++) {
				var currSample = data[i];

                payLoad.AddRange(BitConverter.GetBytes((ushort) offsets[i]));
				
				// The buffer is resized to each chunk's byte length. For example, offsets {4, 9}
				// with chunks {1.5} and {2, 3} give 1 + 2 + (2+4) + (2+8) = 19 bytes.
				Array.Resize(ref byteBuffer, currSample.Length * sizeof(float));
				Buffer.BlockCopy(currSample, 0, byteBuffer, 0, byteBuffer.Length);
				payLoad.AddRange(byteBuffer);
			}

            Payload.AddRange(payLoad.ToArray());
		}

        public override string ToString()
        {
            string result = base.ToString() + " ";
            result += Id + " ";
            result += "Elem: ";
            for (int i = 0; i < Offsets.Length; i++)
            {
                var offset = Offsets[i];
                // Only the first value of each chunk is shown, so an empty chunk makes this
                // indexing throw.
                result += "[" + offset + "]=" + Data.ElementAt(i)[0] + " ";
            }
            return result;
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}

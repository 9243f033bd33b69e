/*
 * Pairs a direction byte with a 32-bit data value in a 5-byte record. It can also wrap that record
 * in a 6-byte transfer block whose first byte is the DataType.IrMessage tag.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class IrMessage : ISerializable, ITransferable
    {
        public static int size = 1 + 4;

        public Direction direction;
        public uint irData;

        public IrMessage()
        {
        }

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }
        
        public static IrMessage parse(byte[] dataArray)
        {
            if(dataArray.Length != size)
            {
                return null;
            }

            IrMessage irMessage = new IrMessage();

            Extractor extractor = new Extractor(dataArray);
            // The cast keeps any byte value, including values that match no named Direction
            // member.
            irMessage.direction = (Direction)extractor.getByte();
            irMessage.irData = extractor.getUInt32();
            
            return irMessage;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
            // Direction goes out as one byte, matching the 1 in the size sum.
            serializer.add(ref bytes, (byte)this.direction);
            serializer.add(ref bytes, this.irData);
            return bytes;
        }

        public byte[] ToTransferDataBlock()
        {
            // One tag byte plus the five payload bytes.
            byte[] bytes = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (byte)DataType.IrMessage);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }

}

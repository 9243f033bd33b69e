/*
 * A 5-byte acknowledgement: a uint systemTime followed by one DataType byte, parsed from and
 * written to arrays of exactly that length. ToTransferDataBlock puts DataType.Ack in front, making
 * 6 bytes.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class Ack : ISerializable, ITransferable
    {
        public DataType dataType;

        public static int size = 5;

        public uint systemTime;

        public int getSize()
        {
            return size;
        }

        public static Ack parse(byte[] dataArray)
        {
            // Any length other than 5, shorter or longer, gives null, and a null array throws
            // NullReferenceException.
            if (dataArray.Length == size)
            {
                Extractor extractor = new Extractor(dataArray);
                return new Ack { systemTime = extractor.getUInt32(), dataType = (DataType) extractor.getByte() };
            }
            return null;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.systemTime);
            serializer.add(ref buffer, (byte) this.dataType);
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            // The extra byte holds the DataType.Ack tag, which is written before the 5-byte
            // payload.
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.Ack);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

/*
 * A one-byte message naming the DataType being asked for; on the wire it is two bytes,
 * DataType.Request followed by the requested type. parse accepts exactly one byte and casts it
 * without checking that it names a DataType member.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class Request : ISerializable, ITransferable
    {
        public DataType dataType;
        public static int size = 1;

        public int getSize()
        {
            return size;
        }

        public static Request parse(byte[] dataArray)
        {
            if (dataArray.Length == size)
            {
                return new Request { dataType = (DataType) new Extractor(dataArray).getByte() };
            }
            return null;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte) this.dataType);
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            // The first byte tags the message as a Request and the second, from ToArray, names the
            // requested type. A Request with dataType Ping therefore sends DataType.Request
            // followed by DataType.Ping.
            serializer.add(ref buffer, (byte)DataType.Request);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

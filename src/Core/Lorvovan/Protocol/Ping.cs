/*
 * A 4-byte message holding only the uint systemTime. ToTransferDataBlock puts DataType.Ping before
 * it for 5 bytes, and the class has no parse.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class Ping : ISerializable, ITransferable
    {
        public static int size = 4;

        public uint systemTime;

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.systemTime);
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.Ping);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

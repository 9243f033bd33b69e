/*
 * Serializes a single short wheel value into 2 bytes. The class has no parse and no tagged block
 * form.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class TrimDriveBase : ISerializable
    {
        public static int size = 2;
        public short wheel;

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.wheel);
            return buffer;
        }
    }
}

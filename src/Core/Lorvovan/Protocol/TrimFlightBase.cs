/*
 * Four shorts written as roll, pitch, yaw, throttle into 8 bytes, an order that differs from the
 * field declarations. The class only serializes and is not ITransferable.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class TrimFlightBase : ISerializable
    {
        public short pitch;
        public short roll;

        public static int size = 8;
        public short throttle;
        public short yaw;

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.roll);
            serializer.add(ref buffer, this.pitch);
            serializer.add(ref buffer, this.yaw);
            serializer.add(ref buffer, this.throttle);
            return buffer;
        }
    }
}

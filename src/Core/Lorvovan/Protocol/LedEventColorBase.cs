/*
 * Six bytes: the Light.Mode byte, the three ColorBase bytes r, g, b, then interval and repeat. The
 * class only serializes and has no parse.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedEventColorBase : ISerializable
    {
        public ColorBase color;
        public byte interval;
        public byte repeat;

        /// <summary>
        /// 1 + 3 + 1 + 1 = 6, with the embedded ColorBase taking the middle three bytes.
        /// </summary>
        public static int size = 6;

        public Core.Lorvovan.Protocol.Light.Mode ledEvent;

        public LedEventColorBase()
        {
            this.color = new ColorBase();
        }

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte) this.ledEvent);
            serializer.add(ref buffer, this.color.ToArray());
            serializer.add(ref buffer, this.interval);
            serializer.add(ref buffer, this.repeat);
            return buffer;
        }
    }
}

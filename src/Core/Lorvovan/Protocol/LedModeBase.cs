/*
 * The 3-byte LED mode unit: Light.Mode, Light.Colors, then interval, with no repeat byte, unlike
 * LedEventBase. parse accepts exactly 3 bytes and reads them in the same order ToArray writes
 * them.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedModeBase : ISerializable
    {
        public byte interval;

        public static int size = 3;

        public Core.Lorvovan.Protocol.Light.Colors color;

        public Core.Lorvovan.Protocol.Light.Mode mode;

        public int getSize()
        {
            return size;
        }

        public static LedModeBase parse(byte[] dataArray)
        {
            if (dataArray.Length == size)
            {
                Extractor extractor = new Extractor(dataArray);
                // Both enum bytes are cast without range checks, so an unknown mode or color value
                // is kept as an unnamed enum value.
                return new LedModeBase { 
                    mode = (Core.Lorvovan.Protocol.Light.Mode) extractor.getByte(),
                    color = (Core.Lorvovan.Protocol.Light.Colors) extractor.getByte(),
                    interval = extractor.getByte()
                };
            }
            return null;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte) this.mode);
            serializer.add(ref buffer, (byte) this.color);
            serializer.add(ref buffer, this.interval);
            return buffer;
        }
    }
}

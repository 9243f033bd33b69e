/*
 * The 4-byte LED event unit: a Light.Mode byte, a Light.Colors byte, then interval and repeat.
 * parse and ToArray use this same order, and LedEvent, LedEvent2 and the LED event command
 * messages embed it.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedEventBase : ISerializable
    {
        public byte interval;
        public byte repeat;

        public static int size = 4;

        public Core.Lorvovan.Protocol.Light.Colors color;

        public Core.Lorvovan.Protocol.Light.Mode ledEvent;

        public int getSize()
        {
            return size;
        }

        public static LedEventBase parse(byte[] dataArray)
        {
            // Only 4-byte arrays parse. The mode and color bytes are cast to their enums without
            // range checks, so unknown values come through as unnamed enum values.
            if (dataArray.Length == size)
            {
                Extractor extractor = new Extractor(dataArray);
                return new LedEventBase { 
                    ledEvent = (Core.Lorvovan.Protocol.Light.Mode) extractor.getByte(),
                    color = (Core.Lorvovan.Protocol.Light.Colors) extractor.getByte(),
                    interval = extractor.getByte(),
                    repeat = extractor.getByte()
                };
            }
            return null;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            // The field named ledEvent holds the Light.Mode value and is written first, ahead of
            // color.
            serializer.add(ref buffer, (byte) this.ledEvent);
            serializer.add(ref buffer, (byte) this.color);
            serializer.add(ref buffer, this.interval);
            serializer.add(ref buffer, this.repeat);
            return buffer;
        }
    }
}

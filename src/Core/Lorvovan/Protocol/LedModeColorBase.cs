/*
 * Five bytes: Light.Mode, the ColorBase r, g, b, then interval. parse and ToArray use the same
 * order, and the color object comes from the constructor, which lets parse fill in its channels
 * one by one.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedModeColorBase : ISerializable
    {
        public ColorBase color;
        public byte interval;

        public static int size = 5;

        public Core.Lorvovan.Protocol.Light.Mode mode;

        public LedModeColorBase()
        {
            this.color = new ColorBase();
        }

        public int getSize()
        {
            return size;
        }

        public static LedModeColorBase parse(byte[] dataArray)
        {
            // Any length other than 5 gives null, and a null array throws NullReferenceException.
            if (dataArray.Length != size)
            {
                return null;
            }
            Extractor extractor = new Extractor(dataArray);
            // The object initializer sets only mode. The constructor has already created color, so
            // the lines below can write into its channels without a null check.
            LedModeColorBase ledModeColorBase = new LedModeColorBase {
                mode = (Core.Lorvovan.Protocol.Light.Mode) extractor.getByte()
            };
            ledModeColorBase.color.r = extractor.getByte();
            ledModeColorBase.color.g = extractor.getByte();
            ledModeColorBase.color.b = extractor.getByte();
            ledModeColorBase.interval = extractor.getByte();
            return ledModeColorBase;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte) this.mode);
            serializer.add(ref buffer, this.color.ToArray());
            serializer.add(ref buffer, this.interval);
            return buffer;
        }
    }
}

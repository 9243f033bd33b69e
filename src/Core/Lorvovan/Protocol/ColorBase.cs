/*
 * Three bytes, r, g and b in that order, parsed from and serialized to a 3-byte array.
 * LedEventColorBase and LedModeColorBase embed it inside their own payloads.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class ColorBase : ISerializable
    {
        public byte b;

        public byte g;

        public static int size = 3;

        public byte r;

        public int getSize()
        {
            return size;
        }

        public static ColorBase parse(byte[] dataArray)
        {
            // This is an exact-length check: any array that is not 3 bytes long gives null.
            if (dataArray.Length == size)
            {
                Extractor extractor = new Extractor(dataArray);
                return new ColorBase { 
                    r = extractor.getByte(),
                    g = extractor.getByte(),
                    b = extractor.getByte()
                };
            }
            return null;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.r);
            serializer.add(ref buffer, this.g);
            serializer.add(ref buffer, this.b);
            return buffer;
        }
    }
}

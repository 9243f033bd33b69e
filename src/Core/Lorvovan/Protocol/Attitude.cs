/*
 * Packs roll, pitch and yaw as three shorts into a 6-byte array and reads them back. The class
 * does not implement ITransferable, so it has no tagged block form of its own.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class Attitude : ISerializable
    {
        public static int size = 6;
        public short pitch;
        public short roll;
        public short yaw;

        public int getSize()
        {
            return size;
        }

        public static Attitude parse(byte[] dataArray)
        {
            if (dataArray.Length == size)
            {
                Extractor extractor = new Extractor(dataArray);
                // The wire order is roll, pitch, yaw, not the order the fields are declared in,
                // and ToArray writes the same order.
                return new Attitude { 
                    roll = extractor.getInt16(),
                    pitch = extractor.getInt16(),
                    yaw = extractor.getInt16()
                };
            }
            return null;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.roll);
            serializer.add(ref buffer, this.pitch);
            serializer.add(ref buffer, this.yaw);
            return buffer;
        }
    }
}

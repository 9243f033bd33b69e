/*
 * Reads and writes five signed 32-bit values as a 20-byte record with no transfer tag: d1, d2,
 * temperature, pressure and pressureFiltered.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class Pressure : ISerializable
    {
        public int d1 { get; set; }
        public int d2 { get; set; }
        public int temperature { get; set; }
        public int pressure { get; set; }
        public int pressureFiltered { get; set; }

        /// <summary>
        /// Five 4-byte ints make 20 bytes.
        /// </summary>
        public static int size = 4 * 5;

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }

        public static Pressure parse(byte[] bytes)
        {
            // Any length other than 20 gives null, so a truncated record is never partly filled.
            if(bytes.Length != size) 
            {
                return null;
            }

            Pressure pressure = new Pressure();
            Extractor extractor = new Extractor(bytes);
            // The order d1, d2, temperature, pressure, pressureFiltered must stay the same as in
            // ToArray.
            pressure.d1 = extractor.getInt32();
            pressure.d2 = extractor.getInt32();
            pressure.temperature = extractor.getInt32();
            pressure.pressure = extractor.getInt32();
            pressure.pressureFiltered = extractor.getInt32();
            
            return pressure;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, d1);
            serializer.add(ref bytes, d2);
            serializer.add(ref bytes, temperature);
            serializer.add(ref bytes, pressure);
            serializer.add(ref bytes, pressureFiltered);
            return bytes;
        }
    }
}

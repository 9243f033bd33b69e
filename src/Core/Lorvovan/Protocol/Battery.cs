/*
 * Packs a battery record into a fixed 14-byte layout and back. parse and ToArray handle the fields
 * in the same order, so adding or moving a field means changing both methods and the size sum
 * together.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class Battery : ISerializable
    {
        public short v30 { get; set; }
        public short v33 { get; set; }
        public short gradient { get; set; }
        public short yintercept { get; set; }
        public bool flagBatteryCalibration { get; set; }
        public int batteryRaw { get; set; }
        public sbyte batteryPercent { get; set; }

        /// <summary>
        /// Four 16-bit calibration values (8), one flag byte (1), a 32-bit raw reading (4) and a
        /// signed percent byte (1) add up to 14.
        /// </summary>
        public static int size = 2 * 4 + 1 + 4 + 1;

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }
        
        public static Battery parse(byte[] bytes)
        {
            // Any array that is not exactly 14 bytes long gives null rather than a partly read
            // record.
            if(bytes.Length != size) 
            {
                return null;
            }

            Battery battery = new Battery();
            Extractor extractor = new Extractor(bytes);
            battery.v30 = extractor.getInt16();
            battery.v33 = extractor.getInt16();
            battery.gradient = extractor.getInt16();
            battery.yintercept = extractor.getInt16();
            // Any nonzero byte reads as true; only 0 gives false.
            battery.flagBatteryCalibration = extractor.getByte() == 0 ? false : true;
            battery.batteryRaw = extractor.getInt32();
            battery.batteryPercent = extractor.getSByte();
            
            return battery;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, v30 );
            serializer.add(ref bytes, v33);
            serializer.add(ref bytes, gradient);
            serializer.add(ref bytes, yintercept);
            // The size sum counts the flag as a single byte.
            serializer.add(ref bytes, flagBatteryCalibration);
            serializer.add(ref bytes, batteryRaw);
            serializer.add(ref bytes, batteryPercent);
            return bytes;
        }
    }
}

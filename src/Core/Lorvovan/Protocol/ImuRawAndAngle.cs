/*
 * Moves nine signed 16-bit readings, in three groups for acceleration, gyro and angle, through an
 * 18-byte record. parse gives null unless it gets exactly 18 bytes, then fills the fields in a
 * fixed order: X, Y, Z for acceleration and R, P, Y for gyro and angle. ToArray writes them in
 * that same order.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class ImuRawAndAngle : ISerializable
    {
        public short accX { get; set; }
        public short accY { get; set; }
        public short accZ { get; set; }
        public short gyroR { get; set; }
        public short gyroP { get; set; }
        public short gyroY { get; set; }
        public short angleR { get; set; }
        public short angleP { get; set; }
        public short angleY { get; set; }

        /// <summary>
        /// Nine fields of 2 bytes each make 18.
        /// </summary>
        public static int size = 2 * 9;

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }

        public static ImuRawAndAngle parse(byte[] bytes)
        {
            if(bytes.Length != size)
            {
                return null;
            }

            ImuRawAndAngle imuRawAndAngle = new ImuRawAndAngle();
            Extractor extractor = new Extractor(bytes);
            // At two bytes per field, acceleration fills bytes 0 to 5, gyro 6 to 11 and angle 12
            // to 17.
            imuRawAndAngle.accX = extractor.getInt16();
            imuRawAndAngle.accY = extractor.getInt16();
            imuRawAndAngle.accZ = extractor.getInt16();
            imuRawAndAngle.gyroR = extractor.getInt16();
            imuRawAndAngle.gyroP = extractor.getInt16();
            imuRawAndAngle.gyroY = extractor.getInt16();
            imuRawAndAngle.angleR = extractor.getInt16();
            imuRawAndAngle.angleP = extractor.getInt16();
            imuRawAndAngle.angleY = extractor.getInt16();
            
            return imuRawAndAngle;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
            // The write order mirrors the read order in parse; changing one without the other
            // scrambles the fields.
            serializer.add(ref bytes, accX);
            serializer.add(ref bytes, accY);
            serializer.add(ref bytes, accZ);
            serializer.add(ref bytes, gyroR);
            serializer.add(ref bytes, gyroP);
            serializer.add(ref bytes, gyroY);
            serializer.add(ref bytes, angleR);
            serializer.add(ref bytes, angleP);
            serializer.add(ref bytes, angleY);
            return bytes;
        }
    }
}

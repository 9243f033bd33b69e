/*
 * Holds four motor entries, each with a forward and a reverse 16-bit value, and converts them to
 * and from one payload. parse fills motors 0 to 3 in turn, forward before reverse. ToArray uses
 * each entry's own ToArray in the same index order.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class Motor : ISerializable, ITransferable
    {
		public MotorBase[] motorBase { get; set; }

        /// <summary>
        /// Four entries, each MotorBase.size bytes long.
        /// </summary>
        public static int size = MotorBase.size * 4;

        public Motor()
        {
            // The constructor fills all four slots; parse depends on this when it assigns into
            // motorBase[0] through motorBase[3].
            motorBase = new MotorBase[4];
            motorBase[0] = new MotorBase();
            motorBase[1] = new MotorBase();
            motorBase[2] = new MotorBase();
            motorBase[3] = new MotorBase();
        }

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }

        public static Motor parse(byte[] bytes)
        {
            if(bytes.Length != size)
            {
                return null;
            }

            Motor motor = new Motor();
            Extractor extractor = new Extractor(bytes);
			// Eight 16-bit reads in a row: forward, then reverse, for each motor in index order.
			motor.motorBase[0].forward = extractor.getInt16();
			motor.motorBase[0].reverse = extractor.getInt16();
			motor.motorBase[1].forward = extractor.getInt16();
			motor.motorBase[1].reverse = extractor.getInt16();
			motor.motorBase[2].forward = extractor.getInt16();
			motor.motorBase[2].reverse = extractor.getInt16();
			motor.motorBase[3].forward = extractor.getInt16();
			motor.motorBase[3].reverse = extractor.getInt16();
            
            return motor;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
			serializer.add(ref bytes, this.motorBase[0].ToArray());
			serializer.add(ref bytes, this.motorBase[1].ToArray());
			serializer.add(ref bytes, this.motorBase[2].ToArray());
			serializer.add(ref bytes, this.motorBase[3].ToArray());
            return bytes;
        }

        public byte[] ToTransferDataBlock()
        {
            // Unlike the single-tag blocks, this one has two header bytes: the tag, then the
            // payload length.
            byte[] bytes = new byte[size + 2];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (byte)DataType.Motor);
            // The cast keeps only the low 8 bits, so a size above 255 would wrap.
            serializer.add(ref bytes, (byte)size);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }
}

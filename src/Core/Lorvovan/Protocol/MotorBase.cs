/*
 * Two signed 16-bit values, forward then reverse, held in a 4-byte array; parse reads them back
 * only when exactly 4 bytes arrive. The class is not ITransferable, so it has no tagged block
 * form.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class MotorBase : ISerializable
    {
        public short forward;
        public short reverse;

        public static int size = 4;

        public int getSize()
        {
            return size;
        }

        public static MotorBase parse(byte[] dataArray)
        {
            if (dataArray.Length == size)
            {
                Extractor extractor = new Extractor(dataArray);
                return new MotorBase { 
                    forward = extractor.getInt16(),
                    reverse = extractor.getInt16()
                };
            }
            return null;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.forward);
            serializer.add(ref buffer, this.reverse);
            return buffer;
        }
    }
}

/*
 * Joins two LED event color parts into one payload and tags it for transfer. There is no parse
 * here, so this type is only built and serialized.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class LedEventColor2 : ISerializable, ITransferable
    {
        public LedEventColorBase ledEventColorBase1;
        public LedEventColorBase ledEventColorBase2;

        /// <summary>
        /// Follows the size that the base part defines, so the total is always twice that value.
        /// </summary>
        public static int size = LedEventColorBase.size + LedEventColorBase.size;

        public LedEventColor2()
        {
            // Both parts are created up front, so ToArray can call into them on a new object
            // without null checks.
            ledEventColorBase1 = new LedEventColorBase();
            ledEventColorBase2 = new LedEventColorBase();
        }

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }
        
        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();

            serializer.add(ref bytes, ledEventColorBase1.ToArray());
            serializer.add(ref bytes, ledEventColorBase2.ToArray());
           
            return bytes;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] bytes = new byte[size + 1];
            Serializer serializer = new Serializer();
            // The tag byte comes first, then the first part's bytes, then the second part's.
            serializer.add(ref bytes, (byte)DataType.LedEventColor2);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }
}

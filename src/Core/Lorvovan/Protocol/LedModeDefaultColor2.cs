/*
 * Sends two LED mode color parts back to back as one tagged block, with the first part's bytes
 * before the second's. There is no parse for this type.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class LedModeDefaultColor2 : ISerializable, ITransferable
    {
        public LedModeColorBase ledModeColorBase1;
        public LedModeColorBase ledModeColorBase2;

        /// <summary>
        /// Twice the part size, matching the two ToArray calls below.
        /// </summary>
        public static int size = LedModeColorBase.size + LedModeColorBase.size;

        public LedModeDefaultColor2()
        {
            // Both parts exist from construction, so a new object serializes without extra setup.
            ledModeColorBase1 = new LedModeColorBase();
            ledModeColorBase2 = new LedModeColorBase();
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

            serializer.add(ref bytes, ledModeColorBase1.ToArray());
            serializer.add(ref bytes, ledModeColorBase2.ToArray());
           
            return bytes;
        }

        public byte[] ToTransferDataBlock()
        {
            // Tag byte first, then both parts.
            byte[] bytes = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (byte)DataType.LedModeDefaultColor2);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }
}

/*
 * Wraps a single LED mode color part so it can be sent as a tagged block. The payload is exactly
 * that part's bytes.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class LedModeDefaultColor : ISerializable, ITransferable
    {
        public LedModeColorBase ledModeColorBase;

        /// <summary>
        /// The size is the part's size, so the two stay equal by construction.
        /// </summary>
        public static int size = LedModeColorBase.size;

        public LedModeDefaultColor()
        {
            // Created here so ToArray has a part to serialize on a new object.
            ledModeColorBase = new LedModeColorBase();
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

            serializer.add(ref bytes, ledModeColorBase.ToArray());
           
            return bytes;
        }

        public byte[] ToTransferDataBlock()
        {
            // One tag byte in front of the part's bytes.
            byte[] bytes = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (byte)DataType.LedModeDefaultColor);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }
}

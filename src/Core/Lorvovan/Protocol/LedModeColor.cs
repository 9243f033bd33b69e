/*
 * Wraps one LedModeColorBase, so the mode carries a full RGB color in its 5-byte payload.
 * ToTransferDataBlock puts DataType.LedModeColor in front for 6 bytes.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedModeColor : ISerializable, ITransferable
    {
        public LedModeColorBase ledModeColorBase;

        public static int size = LedModeColorBase.size;

        public LedModeColor()
        {
            this.ledModeColorBase = new LedModeColorBase();
        }

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.ledModeColorBase.ToArray());
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedModeColor);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

/*
 * Wraps one LedEventColorBase, so its 6-byte payload carries a full RGB color instead of a named
 * Light.Colors value. ToTransferDataBlock puts DataType.LedEventColor in front for 7 bytes.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedEventColor : ISerializable, ITransferable
    {
        public LedEventColorBase ledEventColorBase;

        public static int size = LedEventColorBase.size;

        public LedEventColor()
        {
            this.ledEventColorBase = new LedEventColorBase();
        }

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.ledEventColorBase.ToArray());
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedEventColor);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

/*
 * Two LedModeColorBase entries back to back, ledModeColorBase1 first, for 10 payload bytes.
 * ToTransferDataBlock puts DataType.LedModeColor2 in front, giving 11. The constructor creates
 * both entries, each with its own ColorBase.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedModeColor2 : ISerializable, ITransferable
    {
        public LedModeColorBase ledModeColorBase1;
        public LedModeColorBase ledModeColorBase2;

        public static int size = LedModeColorBase.size + LedModeColorBase.size;

        public LedModeColor2()
        {
            this.ledModeColorBase1 = new LedModeColorBase();
            this.ledModeColorBase2 = new LedModeColorBase();
        }

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.ledModeColorBase1.ToArray());
            serializer.add(ref buffer, this.ledModeColorBase2.ToArray());
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedModeColor2);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

/*
 * Two LedModeBase entries back to back, ledMode1 first, for 6 payload bytes. ToTransferDataBlock
 * puts DataType.LedMode2 in front, giving 7. Both entries are created in the constructor, so
 * ToArray works on a fresh instance.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedMode2 : ISerializable, ITransferable
    {
        public LedModeBase ledMode1;
        public LedModeBase ledMode2;

        public static int size = LedModeBase.size + LedModeBase.size;

        public LedMode2()
        {
            this.ledMode1 = new LedModeBase();
            this.ledMode2 = new LedModeBase();
        }

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.ledMode1.ToArray());
            serializer.add(ref buffer, this.ledMode2.ToArray());
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedMode2);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

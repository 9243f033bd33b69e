/*
 * Wraps one LedModeBase as a transferable message: 3 payload bytes, or 4 with the DataType.LedMode
 * tag in front. The inner mode is created in the constructor.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedMode : ISerializable, ITransferable
    {
        public LedModeBase ledMode;

        public static int size = LedModeBase.size;

        public LedMode()
        {
            this.ledMode = new LedModeBase();
        }

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.ledMode.ToArray());
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedMode);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

/*
 * Wraps a single LedEventBase as a transferable message: 4 bytes of payload, or 5 with the
 * DataType.LedEvent tag in front. The constructor creates the inner event, so a fresh instance
 * serializes at once.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedEvent : ISerializable, ITransferable
    {
        public LedEventBase ledEvent;

        public static int size = LedEventBase.size;

        public LedEvent()
        {
            this.ledEvent = new LedEventBase();
        }

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.ledEvent.ToArray());
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedEvent);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

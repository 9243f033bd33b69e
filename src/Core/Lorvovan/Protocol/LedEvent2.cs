/*
 * Two LedEventBase entries back to back, ledEvent1 first, for 8 payload bytes. ToTransferDataBlock
 * puts DataType.LedEvent2 in front, giving 9. Both entries are created in the constructor, so
 * neither is null when ToArray runs on a new instance.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedEvent2 : ISerializable, ITransferable
    {
        public LedEventBase ledEvent1;
        public LedEventBase ledEvent2;

        public static int size = LedEventBase.size + LedEventBase.size;

        public LedEvent2()
        {
            this.ledEvent1 = new LedEventBase();
            this.ledEvent2 = new LedEventBase();
        }

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.ledEvent1.ToArray());
            serializer.add(ref buffer, this.ledEvent2.ToArray());
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedEvent2);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

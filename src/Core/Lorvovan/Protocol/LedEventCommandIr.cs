/*
 * Extends the LED event plus command payload with a 4-byte irData value, giving 10 bytes in the
 * order event, command, irData. With the DataType.LedEventCommandIr tag in front it becomes 11
 * bytes.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedEventCommandIr : ISerializable, ITransferable
    {
        public CommandBase command;
        public uint irData;
        public LedEventBase ledEvent;

        /// <summary>
        /// 4 + 2 + 4 = 10, where the literal 4 is the width of the uint irData.
        /// </summary>
        public static int size = (LedEventBase.size + CommandBase.size) + 4;

        public LedEventCommandIr()
        {
            this.ledEvent = new LedEventBase();
            this.command = new CommandBase();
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
            serializer.add(ref buffer, this.command.ToArray());
            serializer.add(ref buffer, this.irData);
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedEventCommandIr);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

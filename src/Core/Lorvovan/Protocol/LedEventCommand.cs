/*
 * Combines an LED event and a command in one 6-byte payload, with the 4 LedEventBase bytes first
 * and the 2 CommandBase bytes after. ToTransferDataBlock adds the DataType.LedEventCommand tag for
 * 7 bytes, and the constructor creates both parts.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedEventCommand : ISerializable, ITransferable
    {
        public CommandBase command;
        public LedEventBase ledEvent;

        public static int size = LedEventBase.size + CommandBase.size;

        public LedEventCommand()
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
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedEventCommand);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

/*
 * An LED mode followed by a command, 3 + 2 = 5 payload bytes, or 6 with DataType.LedModeCommand in
 * front. Its size field is private, unlike the other messages, so code outside the class reads it
 * through getSize.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedModeCommand : ISerializable, ITransferable
    {
        public CommandBase command;
        public LedModeBase ledMode;

        private static int size = LedModeBase.size + CommandBase.size;

        public LedModeCommand()
        {
            this.ledMode = new LedModeBase();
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
            serializer.add(ref buffer, this.ledMode.ToArray());
            serializer.add(ref buffer, this.command.ToArray());
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedModeCommand);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

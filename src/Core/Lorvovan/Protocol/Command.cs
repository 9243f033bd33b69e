/*
 * Wraps one CommandBase as a transferable message. ToArray gives the 2-byte command, and
 * ToTransferDataBlock puts DataType.Command in front of it for 3 bytes.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class Command : ISerializable, ITransferable
    {
        /// <summary>
        /// Created here, so ToArray has a command to serialize unless a caller replaces it with
        /// null.
        /// </summary>
        public CommandBase command = new CommandBase();

        public static int size = CommandBase.size;

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.command.ToArray());
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.Command);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

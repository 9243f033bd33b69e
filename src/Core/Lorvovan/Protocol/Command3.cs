/*
 * Carries three CommandBase entries in order, command1 to command3, for 6 payload bytes.
 * ToTransferDataBlock puts DataType.Command3 in front, giving 7. All three are created in the
 * constructor, so ToArray never starts from an empty message.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class Command3 : ISerializable, ITransferable
    {
        public CommandBase command1;
        public CommandBase command2;
        public CommandBase command3;

        /// <summary>
        /// 2 + 2 + 2 = 6. The ToArray buffer is sized from this value, so the three 2-byte
        /// sub-arrays fill it exactly.
        /// </summary>
        public static int size = (CommandBase.size + CommandBase.size) + CommandBase.size;

        public Command3()
        {
            this.command1 = new CommandBase();
            this.command2 = new CommandBase();
            this.command3 = new CommandBase();
        }

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, this.command1.ToArray());
            serializer.add(ref buffer, this.command2.ToArray());
            serializer.add(ref buffer, this.command3.ToArray());
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.Command3);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

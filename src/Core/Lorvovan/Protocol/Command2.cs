/*
 * Carries two CommandBase entries back to back, command1 first, for 4 payload bytes.
 * ToTransferDataBlock puts DataType.Command2 in front, giving 5. The constructor creates both
 * entries, so a fresh instance serializes at once.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class Command2 : ISerializable, ITransferable
    {
        public CommandBase command1;
        public CommandBase command2;
        /// <summary>
        /// 2 + 2 = 4, derived from CommandBase.size so that it follows any change to that unit.
        /// </summary>
        public static int size = CommandBase.size + CommandBase.size;

        public Command2()
        {
            this.command1 = new CommandBase();
            this.command2 = new CommandBase();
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
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.Command2);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

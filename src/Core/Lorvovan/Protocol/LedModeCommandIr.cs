/*
 * An LED mode, a command and a 4-byte irData value in that order, 3 + 2 + 4 = 9 payload bytes.
 * With the DataType.LedModeCommandIr tag in front it becomes 10 bytes.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class LedModeCommandIr : ISerializable, ITransferable
    {
        public CommandBase command;
        public uint irData;
        public LedModeBase ledMode;
        /// <summary>
        /// The literal 4 is the width of the uint irData written last by ToArray.
        /// </summary>
        public static int size = (LedModeBase.size + CommandBase.size) + 4;

        public LedModeCommandIr()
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
            serializer.add(ref buffer, this.irData);
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.LedModeCommandIr);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

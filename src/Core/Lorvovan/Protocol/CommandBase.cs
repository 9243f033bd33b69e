/*
 * The 2-byte unit of the command messages: a CommandType byte followed by an option byte. Command,
 * Command2, Command3 and the LED command messages serialize it inside their own payloads.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class CommandBase : ISerializable
    {
        public byte option;

        public static int size = 2;

        public CommandType commandType;

        public int getSize()
        {
            return size;
        }

        public static CommandBase parse(byte[] dataArray)
        {
            // Only exactly 2 bytes parse, and the first byte is cast to CommandType without
            // checking that it names a member.
            if (dataArray.Length == size)
            {
                Extractor extractor = new Extractor(dataArray);
                return new CommandBase { 
                    commandType = (CommandType) extractor.getByte(),
                    option = extractor.getByte()
                };
            }
            return null;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte) this.commandType);
            serializer.add(ref buffer, this.option);
            return buffer;
        }
    }
}

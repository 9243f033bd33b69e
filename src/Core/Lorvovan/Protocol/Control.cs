/*
 * Four signed bytes of control values, each in the range -128 to 127, sent as roll, pitch, yaw,
 * throttle. ToTransferDataBlock adds the DataType.Control tag in front for 5 bytes in all; the
 * class has no parse.
 */
namespace Core.Lorvovan.Protocol
{
    using Core.Communication;

    public class Control : ISerializable, ITransferable
    {
        public sbyte pitch;

        public sbyte roll;

        public static int size = 4;

        public sbyte throttle;

        public sbyte yaw;

        public int getSize()
        {
            return size;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            Serializer serializer = new Serializer();
            // The wire order differs from the order the fields are declared in, so a receiver
            // reads roll first and throttle last.
            serializer.add(ref buffer, this.roll);
            serializer.add(ref buffer, this.pitch);
            serializer.add(ref buffer, this.yaw);
            serializer.add(ref buffer, this.throttle);
            return buffer;
        }

        public byte[] ToTransferDataBlock()
        {
            byte[] buffer = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref buffer, (byte)DataType.Control);
            serializer.add(ref buffer, this.ToArray());
            return buffer;
        }
    }
}

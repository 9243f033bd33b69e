namespace Core.Communication
{
    /// <summary>
    /// A body that knows its byte size and writes itself to bytes.
    /// </summary>
    public interface ISerializable
    {
        int getSize();

        byte[] ToArray();
    }
}

namespace Core.Communication
{
    /// <summary>
    /// A frame that can be sent: the type byte followed by the body.
    /// </summary>
    public interface ITransferable
    {
        byte[] ToTransferDataBlock();
    }
}

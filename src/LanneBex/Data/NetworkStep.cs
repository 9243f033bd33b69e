namespace LanneBex.Data
{
    /// <summary>
    /// State of the game-server session in NetworkManager, advanced by its Update.
    /// </summary>
    public enum NetworkStep
    {
        NetworkStep_None,           // idle, nothing awaited
        CheckTimeOut,               // a request is out; time-out is watched
        KeepSend,                   // a follow-up request is out; time-out is watched
        KeepConnecting,             // link kept open; pings are sent
        KeepReceiveDone,            // reply parsed, link stays open; done delegate next
        ReceiveDone,                // reply parsed, session over; done delegate next
        RetrySend,                  // send the current request again
        NetDisconnected,            // close the link
        NetworkError,               // error delegate next
        ErrorDone,                  // a retried send failed; nothing more is done
    }
}

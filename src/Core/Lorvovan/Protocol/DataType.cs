/*
 * Numbers the byte that opens every frame on the drone link; PairingManager.ReceiveData casts that
 * byte to this enum and treats the remaining bytes as the body.
 */
namespace Core.Lorvovan.Protocol
{
    /// <summary>
    /// The first byte of every frame. Sent types equal the bytes their classes write.
    /// </summary>
    public enum DataType : byte
    {
        None = 0x00,
        Ping = 0x01,
        Ack = 0x02,
        /// <summary>
        /// A Request frame names the DataType it asks for; PairingManager sends one for State every
        /// half second.
        /// </summary>
        Request = 0x04,

        Control = 0x10,
        Command = 0x11,
        Command2 = 0x12,
        Command3 = 0x13,

        LedMode = 0x20,
        LedMode2 = 0x21,
        LedModeCommand = 0x22,
        LedModeCommandIr = 0x23,
        LedModeColor = 0x24,
        LedModeColor2 = 0x25,
        LedEvent = 0x26,
        LedEvent2 = 0x27,
        LedEventCommand = 0x28,
        LedEventCommandIr = 0x29,
        LedEventColor = 0x2A,
        LedEventColor2 = 0x2B,
        LedModeDefaultColor = 0x2C,
        LedModeDefaultColor2 = 0x2D,

        Address = 0x30,
        TrimAll = 0x34,
        TrimFlight = 0x35,
        TrimDrive = 0x36,

        IrMessage = 0x40,

        // Received only
        State = 0x41,
        Attitude = 0x42,
        Battery = 0x43,
        Button = 0x44,
        Pressure = 0x45,
        ImageFlow = 0x46,
        ImuRawAndAngle = 0x47,
        CountFlight = 0x50,
        CountDrive = 0x51,

        Motor = 0x55,

        /// <summary>
        /// Sent once per device type; the drone answers with UpdateInformation, kept separately for
        /// main and sub.
        /// </summary>
        UpdateLookupTarget = 0x90,
        UpdateInformation = 0x91,
        Update = 0x92,
        UpdateLocationCorrect = 0x93
    }
}

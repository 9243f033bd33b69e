namespace Core.Lorvovan.Protocol
{
    public enum CommandType : byte
    {
        None = 0,
        FlightEvent,
        DriveEvent,
        CarEvent,
        ResetHeading,
        // Option is a ModeLorvovan (PairingManager.SendDriveModeLed/SendFlightModeLed).
        ModeChange
    }

    /// <summary>
    /// Option byte of a FlightEvent command; callers also write these numbers directly.
    /// </summary>
    public enum FlightEvent : byte
    {
        None = 0,
        TakeOff = 1,
        ForceStop = 6,
        Landing = 7
    }

    public enum Direction : byte
    {
        None = 0,
        Front,
        Rear,
        Left,
        Right
    }

    public enum ModeLorvovan : byte
    {
        None = 0,
        Flight,
        FlightNoGuard,
        FlightFPV,
        Drive,
        DriveFPV
    }

    public enum ModeVehicle : byte
    {
        None = 0
    }

    public enum ModeFlight : byte
    {
        None = 0,
        Ready,
        TakeOff,
        Flight,
        Stop,
        Landing,
        Reverse,
        Error
    }

    public enum ModeDrive : byte
    {
        None = 0,
        Drive
    }

    public enum SensorOrientation : byte
    {
        None = 0,
        Normal
    }

    public enum Coordinate : byte
    {
        None = 0
    }

    public enum ModeUpdate : byte
    {
        None = 0,
        Update,
        Complete
    }

    /// <summary>
    /// LED modes and colours of the drone's lights.
    /// </summary>
    public static class Light
    {
        public enum Mode : byte
        {
            None = 0,
            EyeHold,
            ArmHold,
            ArmFlicker,
            ArmFlickerDouble,
            ArmFlowReverse
        }

        // Red and Blue are pinned by callers that write them as numbers.
        public enum Colors : byte
        {
            Blue = 9,
            Green = 43,
            LightBlue = 20,
            Magenta = 105,
            Pink = 108,
            Red = 114,
            SkyBlue = 21,
            Violet = 103,
            White = 138,
            Yellow = 126
        }
    }
}

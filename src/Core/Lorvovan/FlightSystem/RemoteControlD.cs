namespace Core.Lorvovan.FlightSystem {
    public class RemoteControlD : AttitudeD {

        public double throttle;

        public RemoteControlD() {
            // Calls the override below, so every new instance starts with roll, pitch, yaw and
            // throttle at zero.
            init();
        }

        public override void init() {
            roll = 0;
            pitch = 0;
            yaw = 0;
            throttle = 0;
        }
    }
}

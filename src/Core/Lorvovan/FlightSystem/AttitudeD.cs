/*
 * Pitch, roll and yaw in doubles, all zeroed by init. init is virtual and called from the
 * constructor, so a subclass override runs before the subclass constructor body.
 */
namespace Core.Lorvovan.FlightSystem
{
    public class AttitudeD
    {
        public double pitch;
        public double roll;
        public double yaw;

        public AttitudeD()
        {
            this.init();
        }

        public virtual void init()
        {
            this.roll = 0.0;
            this.pitch = 0.0;
            this.yaw = 0.0;
        }
    }
}

/*
 * Three-axis acceleration in doubles, zeroed by init, which the constructor calls so a new
 * instance starts at zero.
 */
namespace Core.Lorvovan.FlightSystem
{
    public class AccelerationD
    {
        public double x;
        public double y;
        public double z;

        public AccelerationD()
        {
            this.init();
        }

        public void init()
        {
            this.x = 0.0;
            this.y = 0.0;
            this.z = 0.0;
        }
    }
}

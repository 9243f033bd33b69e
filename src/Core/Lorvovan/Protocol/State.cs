/*
 * Decodes a 7-byte status snapshot in which each byte is one field: six enum values followed by a
 * raw battery byte. It can only be parsed; there is no ToArray or transfer block.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class State
    {
        public ModeLorvovan modeLorvovan;
        public ModeVehicle modeVehicle;
        public ModeFlight modeFlight;
        public ModeDrive modeDrive;
        public SensorOrientation sensorOrientation;
        public Coordinate coordinate;
        public byte battery;

        /// <summary>
        /// One byte for each of the seven fields.
        /// </summary>
        public static int size = 7;

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }

        
        public static State parse(byte[] dataArray)
        {
            if(dataArray.Length != size)
            {
                return null;
            }

            State state = new State();

            Extractor extractor = new Extractor(dataArray);
            // Each cast accepts any byte, including values with no named enum member.
            state.modeLorvovan = (ModeLorvovan)extractor.getByte();
            state.modeVehicle = (ModeVehicle)extractor.getByte();
            state.modeFlight = (ModeFlight)extractor.getByte();
            state.modeDrive = (ModeDrive)extractor.getByte();
            state.sensorOrientation = (SensorOrientation)extractor.getByte();
            state.coordinate = (Coordinate)extractor.getByte();
            // The last byte is kept as a plain byte, not converted.
            state.battery = extractor.getByte();
            
            return state;
        }
    }
}

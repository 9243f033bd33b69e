/*
 * Keeps one shared set of display and mode settings, a control object and a debug message, reached
 * through the lazily created Instance.
 */
using Core.Lorvovan.FlightSystem;

namespace Core
{
    public class Property
	{
        public DisplayMode displayMode;
        public ModeTeam modeTeam;
        public ModeCharacter modeCharacter;
        public ModeController modeController;
        public ModeCoordinate modeCoordinate;

        public RemoteControlD control;
        public string textDebugMessage;

        /// <summary>
        /// Global
        /// </summary>
		private static Property _instance;
		public Property() {
		}
	
		/// <summary>
		/// Resets every field and replaces control with a new object, so code still holding the old
		/// control object no longer sees changes made through Property.
		/// </summary>
		public void clear() {
            this.displayMode = DisplayMode.Connection;
            this.modeTeam = ModeTeam.Red;
            this.modeCharacter = ModeCharacter.Red;
            this.modeController = ModeController.Mode2;
            this.modeCoordinate = ModeCoordinate.Fixed;

            this.control = new RemoteControlD();
            this.textDebugMessage = string.Empty;
        }

        /**
		 * @brief singleton
		 */
		public static Property Instance {
			get {
				if(_instance == null) {
					_instance = new Property();
					// clear runs on first access so the fields start from their defaults; an
					// object made with new Property() skips it and keeps control null.
					_instance.clear();
				}
				return _instance;
			}	
		}
	}
}

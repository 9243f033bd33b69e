/*
 * Small enums, each with one member, named for display, team, character, controller and coordinate
 * modes.
 */
namespace Core
{
    public enum DisplayMode
    {
        Connection
    }

    public enum ModeTeam
    {
        Red
    }

    public enum ModeCharacter
    {
        Red
    }

    public enum ModeController
    {
        Mode2
    }

    public enum ModeCoordinate
    {
        Fixed
    }
}

namespace LanneBex.Manager
{
    /// <summary>
    /// Buttons a popup shows.
    /// </summary>
    public enum PopUpButton
    {
        Button_None,
        Button_OK,
        Button_YESNO,
    }
}

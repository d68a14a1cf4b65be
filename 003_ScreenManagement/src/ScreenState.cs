namespace ScreenManagement
{
    /// <summary>
    /// Enumeration of screen states.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}

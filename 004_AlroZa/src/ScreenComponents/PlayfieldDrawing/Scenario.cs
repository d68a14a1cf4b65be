namespace AlroZa.ScreenComponents.PlayfieldDrawing
{
    /// <summary>
    /// Scenarios available for decoration in playfield
    /// </summary>
    public enum Scenario
    {
        /// <summary>
        /// Values are fixed explicitly, so reordering members does not change their numbers.
        /// </summary>
        Glade = 0,
        Swamp = 1,
        Pit = 2,
    }
}

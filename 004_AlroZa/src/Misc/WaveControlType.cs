namespace AlroZa.Misc
{
    /// <summary>
    /// Holds information about the current wave/round control type.
    /// </summary>
    public enum WaveControlType
    {
        /// <summary>
        /// None is the zero value, so an unset field of this type reads as None.
        /// </summary>
        None,
        WaveControl,
        SurvivalControl,
    }
}

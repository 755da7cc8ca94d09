namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// The levels of parameters the main window offers; Undefined comes first and is not offered.
    /// </summary>
    public enum ParameterVisibility
    {
        Undefined,
        Beginner,
        Expert,
        Guru
    }

    static class ParameterVisibilityExtensions
    {
        /// <summary>
        /// The SDK's visibility of the same level.
        /// </summary>
        public static DmvcmGenVisibility ToGenVisibility(this ParameterVisibility visibility)
        {
            // Beginner, Expert and Guru follow Undefined in the order of the SDK's levels.
            return (DmvcmGenVisibility)((int)visibility - 1);
        }
    }
}

namespace FendaDex
{
    /// <summary>
    /// State shared by the old drag and tap input: one Interaction at a time.
    /// </summary>
    public static class TPInteractionLib
    {
        /// <summary>
        /// Set while an Interaction watches a touch or a held mouse button.
        /// </summary>
        public static bool singleInteractionInCourse;
    }
}

namespace FendaDex
{
    /// <summary>
    /// TP Parameter Type - used by analytics system.
    /// </summary>
    public enum ParameterType
    {
        /// <summary>
        /// STRING is 0, so an unset ParameterType defaults to STRING.
        /// </summary>
        STRING,
        DOUBLE
    }
}

namespace FendaDex
{
    /// <summary>
    /// Same two members and signatures as on IAnalytics, so one object can implement both.
    /// </summary>
    public interface IUserPropertyManager
    {
        /// <summary>
        /// Set the user property.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        void SetUserProperty(string propertyName, string propertyValue);

        /// <summary>
        /// Increments the user property.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="increment"></param>
        void IncrementUserProperty(string propertyName, int increment);
    }
}

using System.Globalization;

namespace FendaDex
{
    /// <summary>
    /// One named value of an analytics event: a string or a number (ints and floats widen to
    /// double). A bool is sent as the string "true" or "false".
    /// </summary>
    public class AnalyticsParameter
    {
        public readonly string Name;

        public readonly ParameterType Type;

        public readonly string StringValue;

        public readonly double DoubleValue;

        public AnalyticsParameter(string name, string value)
        {
            Name = name;
            Type = ParameterType.STRING;
            StringValue = value;
        }

        public AnalyticsParameter(string name, double value)
        {
            Name = name;
            Type = ParameterType.DOUBLE;
            DoubleValue = value;
        }

        public AnalyticsParameter(string name, bool value) : this(name, value ? "true" : "false")
        {
        }

        /// <summary>
        /// "name=value", numbers in the invariant culture.
        /// </summary>
        public override string ToString()
        {
            return Name + "=" + (Type == ParameterType.DOUBLE ? DoubleValue.ToString(CultureInfo.InvariantCulture) : StringValue);
        }
    }
}

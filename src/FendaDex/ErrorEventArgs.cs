using System;

namespace FendaDex
{
    /// <summary>
    /// Follows the usual .NET event shape of sender plus event arguments.
    /// </summary>
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs args);

    /// <summary>
    /// The arguments of an ErrorEventHandler event; it carries no data.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
    }
}

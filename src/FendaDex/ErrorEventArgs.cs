/*
 * Delegate for error notifications, receiving the sender and the error arguments.
 */
using System.IO;

namespace FendaDex
{
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs args);
}

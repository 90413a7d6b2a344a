// Stand-in replacement for the RSG Promises library: the exception thrown on misuse of a promise and used by the game to reject.
using System;

namespace RSG.Exceptions
{
    public class PromiseException : Exception
    {
        public PromiseException(string message) : base(message)
        {
        }
    }
}

/*
 * Event payload holding one flag, fixed at construction, for an enabled or disabled state.
 */
using System;

namespace FendaDex
{
    public class DebugUIEventArgs : EventArgs
    {
        public DebugUIEventArgs(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; private set; }
    }
}

using System;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// Interface that represents a TpSession.
    /// We need this session start event to track the general user flow
    /// </summary>
    public interface ITPSession
    {
        /// <summary>
        /// Occurs when a session starts.
        /// </summary>
        event EventHandler SessionStart;
    }
}

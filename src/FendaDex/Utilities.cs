namespace FendaDex
{
    using Persistence;
    using System;
    using UnityEngine;
    using Object = UnityEngine.Object;

    /// <summary>
    /// A delegate used to handle a Unity co-routine.
    /// </summary>
    public delegate void WaitAndDoCallback();
}

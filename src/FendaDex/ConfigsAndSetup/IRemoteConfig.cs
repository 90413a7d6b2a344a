/*
 * Reads remote config values by key, either typed (the type must have a parameterless constructor)
 * or as a raw string; an event marks the end of initialization.
 */
using JetBrains.Annotations;
using System;

namespace FendaDex.ConfigsAndSetup
{
    public interface IRemoteConfig
    {
        event Action FinishedInitialization;
        
        T GetValue<T>([NotNull] string key) where T : new();
        
        string GetValue([NotNull] string key);
    }
}

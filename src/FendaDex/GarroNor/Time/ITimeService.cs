/*
 * Gives the current UTC time behind an interface, so callers can swap the clock source.
 */
using System;

namespace FendaDex.GarroNor.Time
{
    public interface ITimeService
    {
        DateTime UtcNow();
    }
}

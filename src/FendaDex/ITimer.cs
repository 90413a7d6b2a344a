/*
 * Timer contract with start, reset, stop and an active flag.
 */
namespace FendaDex
{
    public interface ITimer
    {
        bool IsActive { get; }
        void Start();

        void Reset();

        void Stop();
    }
}

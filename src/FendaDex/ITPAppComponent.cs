/*
 * Lifecycle contract for app components: initialize and shut down, pause and resume notices, focus
 * notices, forced persistence and an initialized check.
 */
namespace FendaDex
{
    internal interface ITPAppComponent
    {
        void Initialize();
        void Shutdown();

        void NotifyAppPause();
        void NotifyAppResume();

        void NotifyGotFocus();
        void NotifyLostFocus();

        void ForcePersist();
        bool Initialized();
    }
}

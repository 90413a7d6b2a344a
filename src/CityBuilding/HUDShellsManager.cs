using System;
using Match3;

namespace CityBuilding
{
    /// <summary>
    /// The shells (hard currency) balance the HUD shows: the player's shells, and an event each
    /// time PlayerStatus changes them.
    /// </summary>
    public class HUDShellsManager
    {
        private static HUDShellsManager _instance;

        public static HUDShellsManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HUDShellsManager();
                }
                return _instance;
            }
        }

        public event Action OnUpdateShells;

        public int CurrentShells
        {
            get { return PlayerStatus.GetCurrentShells(); }
        }

        private HUDShellsManager()
        {
            PlayerStatus.currentShellsChanged += () =>
            {
                if (OnUpdateShells != null)
                {
                    OnUpdateShells();
                }
            };
        }
    }
}

/*
 * Power-of-two flags that combine, so TopBar | ShopButton is 20, and None (0) means no HUD
 * destination.
 */
using System;

namespace Valroren.DailyReward
{
    [Flags]
    public enum HudDestination
    {
        None = 0,
        MissionTablet = 1,
        PreGame = 2,
        TopBar = 4,
        LivesButton = 8,
        ShopButton = 16,
        SettingsButton = 32
    }
}

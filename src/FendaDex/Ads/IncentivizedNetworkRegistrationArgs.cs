/*
 * Event data carrying incentivized network wrappers. Its constructor and its Networks list are
 * visible only inside the assembly.
 */
using System;
using System.Collections.Generic;
using FendaDex.Ads.Networks.Wrappers;

namespace FendaDex.Ads
{
    public class IncentivizedNetworkRegistrationArgs : EventArgs
    {
        internal IncentivizedNetworkRegistrationArgs(IEnumerable<IIncentivizedAdNetworkWrapper> networks)
        {
            Networks = networks;
        }

        internal IEnumerable<IIncentivizedAdNetworkWrapper> Networks { get; private set; }
    }
}

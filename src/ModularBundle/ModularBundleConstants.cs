/*
 * Maps the reward names used as keys in bundle reward tables to a reward type. ModularBundleConfig
 * looks its keys up here, so each reward name it uses needs an entry.
 */
using System.Collections.Generic;

namespace ModularBundle {
    public static class ModularBundleConstants {
        public static Dictionary<string, TYPE> rewardTypes = new Dictionary<string, TYPE>() {
            { "SC", TYPE.SC },
            { "Boosts",  TYPE.BOOSTS},
            { "WheelSpin",  TYPE.WHEEL_SPIN},
            { "Lives",  TYPE.LIVES},
        };

        public enum TYPE {
            SC,
            BOOSTS,
            WHEEL_SPIN,
            LIVES
        }
    }
}

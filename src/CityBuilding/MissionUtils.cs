/*
 * Linear searches that return the zero-based position of the first list entry whose id equals a
 * wanted id, or -1 when nothing matches. A null list also returns -1 and logs an error through
 * FendaDex.FenleLix.LogError. The four overloads differ only in the element type compared: mission
 * statuses, bare ints, mission configs and narrative configs.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Match3;

namespace CityBuilding
{
    public class MissionUtils
    {
        /// <summary>
        /// Only the id fields are compared, so a different MissionStatus object with the same id
        /// still matches. With duplicate ids the earliest wins: ids [4, 7, 7] and a target id of 7
        /// give 1.
        /// </summary>
        public static int GetMissionIndex([NotNull] List<MissionStatus> list, MissionStatus targetStatus)
        {
            if (list == null)
            {
                FendaDex.FenleLix.LogError($"MissionUtils: list is null!");
                return -1;
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (targetStatus.id == list[i].id)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// An empty list and a null list both give -1, so the result alone cannot tell them apart.
        /// </summary>
        public static int GetMissionIndex([NotNull] List<int> idList, int missionId)
        {
            if (idList == null)
            {
                FendaDex.FenleLix.LogError($"MissionUtils: list is null!");
                return -1;
            }

            for (int i = 0; i < idList.Count; i++)
            {
                if (missionId == idList[i])
                    return i;
            }

            return -1;
        }

        public static int GetMissionIndex([NotNull] List<MissionConfig> list, int missionId)
        {
            if (list == null)
            {
                FendaDex.FenleLix.LogError($"MissionUtils: list is null!");
                return -1;
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (missionId == list[i].id)
                    return i;
            }

            return -1;
        }

        public static int GetNarrativeIndex([NotNull] List<NarrativeConfig> list, int narrativeId)
        {
            if (list == null)
            {
                FendaDex.FenleLix.LogError($"MissionUtils: list is null!");
                return -1;
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (narrativeId == list[i].id)
                    return i;
            }

            return -1;
        }
    }
}

/*
 * Loads the story configuration from Resources at "Configs/CityBuilding/StoryConfig" and passes
 * each fungus action GameObject to a callback. Chapters and days are walked in list order, and
 * within each day the narrative actions come before the mission step actions. Null day, narrative,
 * mission and step lists are skipped, as are null actions. A null chapter list logs a warning and
 * stops the walk. ResetStory clears mission data, sets chapter and day to 0, and returns every
 * changeable object to its configured initial state.
 */
using System;
using CityBuilding;
using Match3;
using Valroren.CityBuilding;
using UnityEngine;

namespace Valroren.Utils
{
    public class MissionIteratorUtil
    {
        public void IterateOverMissionsInEditor(Action<GameObject> callback)
        {
            var storyConfig = Resources.Load<StoryConfig>("Configs/CityBuilding/StoryConfig");
            if (storyConfig.chapters == null)
            {
                Debug.LogWarning("storyConfig.chapters == null");
                return;
            }

            foreach (ChapterConfig chapterConfig in storyConfig.chapters)
            {
                if (chapterConfig.days == null)
                {
                    continue;
                }

                // A day with one narrative and one mission of two steps gives three callbacks: the
                // narrative's action, then step 0, then step 1.
                foreach (DayConfig dayConfig in chapterConfig.days)
                {
                    if (dayConfig.narratives != null)
                    {
                        foreach (NarrativeConfig narrativeConfig in dayConfig.narratives)
                        {
                            if (narrativeConfig.fungusAction != null)
                            {
                                callback(narrativeConfig.fungusAction);
                            }
                        }   
                    }

                    if (dayConfig.missions != null)
                    {
                        foreach (MissionConfig missionConfig in dayConfig.missions)
                        {
                            if (missionConfig.steps == null)
                            {
                                continue;
                            }

                            foreach (MissionStep step in missionConfig.steps)
                            {
                                if (step.fungusAction != null)
                                {
                                    callback(step.fungusAction);
                                }
                            }
                        }   
                    }
                }
            }
        }

        private void ResetStory()
        {
            // Mission data is cleared and the chapter and day are reset before any object state
            // changes.
            MissionManager.Instance.ClearDataForNextDay();
            PlayerStatus.SetCurrentChapter(0);
            PlayerStatus.SetCurrentDay(0);
            // The pool is loaded before its keys are read, so the loop sees every changeable
            // object id.
            ChangeableObjectPool.LoadChangeableObjects();

            foreach (string changeableObjId in ChangeableObjectPool.ChangeableObjs.Keys)
            {
                ChangeableObjectConfig changeableObj = ChangeableObjectPool.GetChangeableObject(changeableObjId);
                // Each object is switched to the InitialState from its own config.
                MapManager.Instance.ChangeObjectState(changeableObjId, changeableObj.InitialState, true, false, null);
            }  
        }
    }
}

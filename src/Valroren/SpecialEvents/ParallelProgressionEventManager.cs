/*
 * Runs one parallel progression event packaged in an asset bundle. The constructor reads the event
 * config and, if persistence already marks that event started, resumes the repeating timeout
 * check. StartEvent records the event with its stage count and starts that check. LoadConfigs
 * registers the bundle's audio, skin, localization and HUD elements once, and EnterEvent switches
 * the game context and skins to the event. EndEvent stops the check, clears persistence, and
 * removes and unloads the bundle content. Listeners hear of timeouts, ends and losses through
 * three Action fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using FendaDex;

using Valroren;
using Valroren.HUD;
using Valroren.ScreenFlow;
using Valroren.Skins;
using Valroren.Analytics;
using Valroren.SpecialEvents.Analytics;

using I2.Loc;

namespace Valroren.SpecialEvents {

    public class ParallelProgressionEventManager {

        public Action OnEventTimeout;
        public Action OnEventEnd;
        public Action OnEventLost;

        ParallelProgressionDLC _parallelProgressionDLC;
		ParallelProgressionEvent _parallelProgressionConfig;

		/// <summary>
		/// Null until StartTimer runs; StopTimer kills it.
		/// </summary>
		TPStopWatch eventTimer = null;
		float tickSeconds = 1f;

        string eventSkinGroup = null;

        bool configsLoaded = false;

        public ParallelProgressionEventManager(AssetBundle assetBundle) {
			
            _parallelProgressionDLC = new ParallelProgressionDLC(assetBundle);
			_parallelProgressionConfig = _parallelProgressionDLC.GetEventConfig();

            ParallelProgressionPersistence.Init();

			FenleLix.Assert(_parallelProgressionConfig != null);
			// ParallelProgressionPersistence.Init has to run before this lookup.
			if(ParallelProgressionPersistence.GetEventStarted(_parallelProgressionConfig.id)) {
			    
                StartTimer();
			}
        }

		public ParallelProgressionDLC dlc { get{ return _parallelProgressionDLC; } }
		public ParallelProgressionEvent eventConfig { get{ return _parallelProgressionConfig; } }

		public void ClaimReward(ParallelProgressionEvent parallelProgressionEvent = null) {

			// Defaults to the loaded event. Every reward is claimed in order, and one analytics
			// event lists each reward's type, amount and unlocked state in matching order across
			// the three lists.
			if(parallelProgressionEvent == null) {
				
				parallelProgressionEvent = _parallelProgressionConfig;
			}

			FenleLix.Assert(parallelProgressionEvent != null);

			List<float> rewardAmounts = new List<float>();
	        List<string> rewardTypes = new List<string>();
	        List<bool> rewardUnlocked = new List<bool>();

	        foreach(SpecialEventReward reward in parallelProgressionEvent.rewards){
				
				reward.ClaimReward();

				rewardAmounts.Add(reward.amount);
				rewardTypes.Add(reward.reward.ToString());
				rewardUnlocked.Add(!reward.IsLocked());
			}

			SpecialEventRewardEvent dlcCompletedEvent = new SpecialEventRewardEvent(parallelProgressionEvent.id,rewardTypes,rewardAmounts,rewardUnlocked);
	        dlcCompletedEvent.Submit();
		}

		#region Parallel Progression lifetime helpers

		public void StartEvent() {

			_parallelProgressionConfig = _parallelProgressionDLC.GetEventConfig();
			FenleLix.Assert(_parallelProgressionConfig != null);

            ParallelProgressionPersistence.SetCurrentEvent(_parallelProgressionConfig.id);
            ParallelProgressionPersistence.SetEventStarted(_parallelProgressionConfig.id, _parallelProgressionDLC.GetEventProgressionConfig().stages.Count);

			StartTimer();

            SubmitEventStartedAnalytics();
		}

		public void EndEvent() {

			FenleLix.Log(String.Format("ParallelProgressionEventManager: event {0} is over", _parallelProgressionConfig.id));
            
            StopTimer();
			ParallelProgressionPersistence.EndCurrentEvent();
			
            UnloadConfigs();

			if(OnEventEnd != null) {
				OnEventEnd();
			}
		}

		public void EnterEvent() {

			// eventSkinGroup is set only by LoadConfigs, so that must run before this. The
			// HardLevel group is switched off first.
			GameContextController.instance.SetCurrentContext(GameContext.EVENT_PARALLEL_PROGRESSION);

			ParallelProgressionPersistence.CheckResetParallelProgression();

            SkinManager.instance.DeactivateSkinGroup("HardLevel");
            SkinManager.instance.ActivateSkinGroup(eventSkinGroup);
		}
		
		public void ExitEvent() {
			
			SkinConfig skinConfig = dlc.GetSkinConfig();
			// After EndEvent the bundle is unloaded and its skin is already off.
			if(skinConfig == null) {
				return;
			}
            SkinManager.instance.DeactivateSkinGroup(skinConfig.skinGroup);
		}

		public void LostEvent() {
			if(OnEventLost != null) {
				OnEventLost();
			}
		}

		#endregion

        #region Config methods

        public void LoadConfigs() {

            // Once the content is registered, repeat calls do nothing.
            if(configsLoaded) {
                return;
            }

            //load DLC's audio
            LoadAudioConfigs();
            
            //load DLC's skin
            SkinConfig dlcSkinConfig = dlc.GetSkinConfig();
            SkinManager.instance.LoadSkinConfig(dlcSkinConfig);
            eventSkinGroup = dlcSkinConfig.skinGroup;
            
            //load DLC's localisation
            LanguageSource dlcLanguageSource = dlc.GetLanguageSource();
            LocalizationManager.AddSource(dlcLanguageSource);

            //load dlc's HUD elements
            foreach(HUDElementConfig dlcHUDConfig in dlc.GetHUDConfigs()) {
                HUDController.instance.LoadConfig(dlcHUDConfig);
            }

            configsLoaded = true;
        }

        public void LoadAudioConfigs() {
            TPAudioConfig dlcAudioConfig = dlc.GetAudioConfig();
            TalriDor.Audio.AddCustomConfig(dlcAudioConfig);
        }

        public void UnloadConfigs() {

            // The skin group is deactivated before its config is unloaded. The four popup screen
            // configs are removed next, and the bundle's assets are unloaded last.
            SkinConfig skinConfig = dlc.GetSkinConfig();
            SkinManager.instance.DeactivateSkinGroup(skinConfig.skinGroup);
            SkinManager.instance.UnloadSkinConfig(skinConfig);

            TalriDor.Audio.RemoveCustomConfig(dlc.GetAudioConfig());

            LocalizationManager.RemoveSource(dlc.GetLanguageSource());

            ScreenManager.instance.RemoveConfig(dlc.GetEndOfEventPopupConfig());
            ScreenManager.instance.RemoveConfig(dlc.GetEventStartPopupConfig());
            ScreenManager.instance.RemoveConfig(dlc.GetInfoPopupConfig());
            ScreenManager.instance.RemoveConfig(dlc.GetRewardPopupConfig());

            dlc.UnloadAll();
        }

        #endregion

        #region Analytics

        void SubmitEventStartedAnalytics() {
            // Reads the active event from SpecialEventsManager, not from this manager's config,
            // and reports its remaining hours.
            ParallelProgressionEvent evt = TPSingleton<SpecialEventsManager>.Instance.GetActiveEvent<ParallelProgressionEvent>();
            ParallelProgressionStartEvent startEvent = new ParallelProgressionStartEvent(evt.id, evt.GetRemainingTime().TotalHours);
            startEvent.Submit();
        }

        #endregion

        #region Countdown

        /// <summary>
        /// Called on each tick. Once remaining time reaches zero, it notifies OnEventTimeout
        /// listeners and stops the timer, so the timeout fires once per timer run.
        /// </summary>
        private void CheckEventTimeout() {
			
            if(_parallelProgressionConfig.GetRemainingTime().TotalSeconds <= 0d) {
				if(OnEventTimeout != null) {
					OnEventTimeout();
				}
                StopTimer();
			}
		}

        void StartTimer() {
	        eventTimer = FenviZo.RunWithDelay(tickSeconds, CheckEventTimeout, -1);
        }

        void StopTimer() {
            // Only an active stopwatch is killed; the reference itself is kept.
            if(eventTimer != null && eventTimer.IsActive) {
                eventTimer.Kill();
            }
        }
        
		#endregion
    }
}

using System;
using FendaDex;
using UnityEngine;
using Valroren.RemoteConfig;

namespace Match3
{
    /// <summary>
    /// State of the match-3 level being played: the stage, moves left, coins won, whether the
    /// board is paused, over or taking touches. The board itself is not part of this code: it
    /// reports each move (PlayMove) and each collected piece (CollectPiece), or ends the level
    /// itself (RunOutOfMoves, ShuffleGameOver, EscapeBubble). The outcome is raised to the screen
    /// flow through the end-of-level events. One instance per Match3 scene, published through
    /// instance in Awake.
    /// </summary>
    public class Match3Controller : MonoBehaviour
    {
        public static Match3Controller instance { get; private set; }

        public StageConfig stageConfig;

        /// <summary>
        /// The level's music, played from Start and paused while SetBGMLoop(false) holds.
        /// </summary>
        public string bgmKey = "mus_tropicalmatch3_match3_loop";

        /// <summary>
        /// What a win commits (statistics, the life at stake, the next stage). Set by the level's
        /// setup for the game context; a win without one commits nothing.
        /// </summary>
        public IMatch3EndGameWin endGameWinStrategy;

        public event Action OnEndGameWin;

        public event Action OnGameOverByShuffle;

        public event Action OnOutOfMoves;

        public event Action OnBubbleEscaped;

        public int CoinsCounter { get; set; }

        public int MovesLeft { get; private set; }

        public bool IsGameOver { get; private set; }

        public bool IsWon { get; private set; }

        public bool IsPaused { get; private set; }

        public bool IsTouchEnabled { get; private set; }

        public bool IsBGMLooping { get; private set; }

        private TPAudioHandle _bgmHandle;

        void Awake()
        {
            instance = this;
            IsTouchEnabled = true;
            IsBGMLooping = true;
        }

        void Start()
        {
            if (!string.IsNullOrEmpty(bgmKey))
            {
                _bgmHandle = TalriDor.Audio.PlaySound(bgmKey);
                SetBGMLoop(IsBGMLooping);
            }
        }

        void OnDestroy()
        {
            if (_bgmHandle != null)
            {
                _bgmHandle.Stop();
            }

            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Starts the level on the given stage: moves come from the stage, its goals go to the
        /// GoalsManager, coins start at 0.
        /// </summary>
        public void SetStage(StageConfig stage)
        {
            stageConfig = stage;
            MovesLeft = stage != null ? stage.numberOfMoves : 0;
            CoinsCounter = 0;
            IsGameOver = false;
            IsWon = false;
            GoalsManager.instance.SetGoals(stage);
        }

        public void SetGameOver(bool gameOver)
        {
            IsGameOver = gameOver;
        }

        public void SetTouchInteraction(bool enabled)
        {
            IsTouchEnabled = enabled;
        }

        public void Pause()
        {
            IsPaused = true;
        }

        public void Unpause()
        {
            IsPaused = false;
        }

        /// <summary>
        /// False pauses the level's music (a rewarded ad is playing), true resumes it.
        /// </summary>
        public void SetBGMLoop(bool loop)
        {
            IsBGMLooping = loop;
            if (_bgmHandle == null)
            {
                return;
            }

            if (loop && _bgmHandle.IsPaused())
            {
                _bgmHandle.Resume();
            }
            else if (!loop && _bgmHandle.IsPlaying())
            {
                _bgmHandle.Pause();
            }
        }

        /// <summary>
        /// The bonus runs after a win while moves are left.
        /// </summary>
        public bool ShouldExecuteBonus()
        {
            return IsWon && MovesLeft > 0;
        }

        /// <summary>
        /// Each move left becomes a special piece worth the remote bonusCoinAmountBySpecialPiece.
        /// </summary>
        public void PlayBonusLoop()
        {
            if (!ShouldExecuteBonus())
            {
                return;
            }

            global::Match3RemoteConfig config = ValrorenEconomyRemoteConfig.GetMatch3RemoteConfig();
            int coinsByPiece = config != null ? config.bonusCoinAmountBySpecialPiece : 0;
            CoinsCounter += MovesLeft * coinsByPiece;
            MovesLeft = 0;
        }

        /// <summary>
        /// The board can take a move: the level runs, is not paused and takes touches.
        /// </summary>
        public bool CanPlay()
        {
            return !IsGameOver && !IsPaused && IsTouchEnabled && MovesLeft > 0;
        }

        /// <summary>
        /// The board collected pieces during the current move.
        /// </summary>
        public void CollectPiece(int pieceId, int amount = 1)
        {
            if (!IsGameOver)
            {
                GoalsManager.instance.CollectPiece(pieceId, amount);
            }
        }

        /// <summary>
        /// One move played by the board, once its pieces are collected. Completed goals win the
        /// level; otherwise the last move ends it with OnOutOfMoves. False when no move can be
        /// played now.
        /// </summary>
        public bool PlayMove()
        {
            if (!CanPlay())
            {
                return false;
            }

            MovesLeft--;
            if (GoalsManager.instance.AreGoalsCompleted())
            {
                Win();
            }
            else if (MovesLeft == 0)
            {
                RunOutOfMoves();
            }

            return true;
        }

        /// <summary>
        /// Extra moves granted by an end-game booster.
        /// </summary>
        public void AddMoves(int moves)
        {
            MovesLeft += moves;
        }

        /// <summary>
        /// The goals are met: the win is committed, then presented by the goals-completed banner,
        /// then finished when it hides (without the screen flow at once) with the bonus, the coins
        /// credited and OnEndGameWin.
        /// </summary>
        public void Win()
        {
            if (IsWon)
            {
                return;
            }

            IsWon = true;
            IsGameOver = true;
            IsTouchEnabled = false;
            if (endGameWinStrategy != null)
            {
                endGameWinStrategy.CommitStageClear();
            }

            if (Match3ScreenFlowController.instance != null)
            {
                Match3ScreenFlowController.instance.ShowGoalsCompletedBanner(FinishWin);
            }
            else
            {
                FinishWin();
            }
        }

        public void RunOutOfMoves()
        {
            EndLevel(OnOutOfMoves);
        }

        public void ShuffleGameOver()
        {
            EndLevel(OnGameOverByShuffle);
        }

        public void EscapeBubble()
        {
            EndLevel(OnBubbleEscaped);
        }

        /// <summary>
        /// The bonus still owed, the remote end-game coins, the coins credited to the player, then
        /// OnEndGameWin.
        /// </summary>
        private void FinishWin()
        {
            PlayBonusLoop();
            global::Match3RemoteConfig config = ValrorenEconomyRemoteConfig.GetMatch3RemoteConfig();
            if (config != null)
            {
                CoinsCounter += config.bonusEndGameCoin;
            }

            if (CoinsCounter > 0)
            {
                PlayerStatus.IncrementSC(CoinsCounter, "kMatch3Reward");
            }

            if (OnEndGameWin != null)
            {
                OnEndGameWin();
            }
        }

        /// <summary>
        /// A lost ending: the level is over and takes no touch until the flow hands it back
        /// (SetGameOver(false) after an end-game booster).
        /// </summary>
        private void EndLevel(Action outcome)
        {
            if (IsGameOver)
            {
                return;
            }

            IsGameOver = true;
            IsTouchEnabled = false;
            if (outcome != null)
            {
                outcome();
            }
        }
    }
}

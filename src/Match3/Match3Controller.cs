using System;
using UnityEngine;

namespace Match3
{
    /// <summary>
    /// State of the match-3 level being played: the stage, moves left, coins won, whether the
    /// board is paused, over or taking touches. The board itself is not part of this code, so the
    /// level's outcome is reported to this controller (Win, RunOutOfMoves, ShuffleGameOver,
    /// EscapeBubble) and raised to the screen flow through its end-of-level events.
    /// One instance per Match3 scene, published through instance in Awake.
    /// </summary>
    public class Match3Controller : MonoBehaviour
    {
        public static Match3Controller instance { get; private set; }

        public StageConfig stageConfig;

        public event Action OnEndGameWin;

        public event Action OnGameOverByShuffle;

        public event Action OnOutOfMoves;

        public event Action OnBubbleEscaped;

        public int CoinsCounter { get; set; }

        public int MovesLeft { get; private set; }

        public bool IsGameOver { get; private set; }

        public bool IsPaused { get; private set; }

        public bool IsTouchEnabled { get; private set; }

        public bool IsBGMLooping { get; private set; }

        public bool IsBonusLoopPlaying { get; private set; }

        void Awake()
        {
            instance = this;
            IsTouchEnabled = true;
            IsBGMLooping = true;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Starts the level on the given stage: moves come from the stage, coins start at 0.
        /// </summary>
        public void SetStage(StageConfig stage)
        {
            stageConfig = stage;
            MovesLeft = stage != null ? stage.numberOfMoves : 0;
            CoinsCounter = 0;
            IsGameOver = false;
            IsBonusLoopPlaying = false;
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

        public void SetBGMLoop(bool loop)
        {
            IsBGMLooping = loop;
        }

        /// <summary>
        /// The bonus runs after a win while moves are left: each remaining move becomes coins.
        /// </summary>
        public bool ShouldExecuteBonus()
        {
            return MovesLeft > 0;
        }

        public void PlayBonusLoop()
        {
            IsBonusLoopPlaying = true;
            CoinsCounter += MovesLeft;
            MovesLeft = 0;
        }

        /// <summary>
        /// One move played by the board. The last one ends the level with OnOutOfMoves unless
        /// the goals were met on it.
        /// </summary>
        public void UseMove(bool goalsCompleted = false)
        {
            if (IsGameOver || MovesLeft <= 0)
            {
                return;
            }

            MovesLeft--;
            if (goalsCompleted)
            {
                Win();
            }
            else if (MovesLeft == 0)
            {
                RunOutOfMoves();
            }
        }

        /// <summary>
        /// Extra moves granted by an end-game booster; play goes on.
        /// </summary>
        public void AddMoves(int moves)
        {
            MovesLeft += moves;
        }

        public void Win()
        {
            if (IsGameOver)
            {
                return;
            }

            IsGameOver = true;
            IsTouchEnabled = false;
            OnEndGameWin?.Invoke();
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

        private void EndLevel(Action outcome)
        {
            if (IsGameOver)
            {
                return;
            }

            MovesLeft = 0;
            IsGameOver = true;
            IsTouchEnabled = false;
            outcome?.Invoke();
        }
    }
}

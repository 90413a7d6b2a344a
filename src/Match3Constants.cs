/// <summary>
/// Board, timing, path and piece ID constants shared across the match-3 code. Frame-based delays
/// count frames, not seconds.
/// </summary>
public static class Match3Constants
{
    #region Static Constants
    public const int WALL = 1;

    // Default Values; May need to revise if we encounter a need to specify below layer
    public const int EMPTY_TILE = -1;
    /// <summary>
    /// Distinct from EMPTY_TILE so a tile never set can be told apart from one deliberately left
    /// empty.
    /// </summary>
    public const int UNDEFINED_TILE = -2;

    // Layers.
    public const int CHAIN_LAYER    = 0;
    public const int MATCHABLE_LAYER= 1;
    public const int GRASS_LAYER    = 2;
    public const int TREASURE_LAYER = 3;
    /// <summary>
    /// Equals the number of layer indices above (0 to 3). Raise it when a layer is added.
    /// </summary>
    public const int NUMBER_OF_LAYERS = 4;
    // End layers.

    public const int BOARD_HEIGHT = 9;
    /// <summary>
    /// With BOARD_HEIGHT this gives an 11 by 9 grid, so a full board holds 99 cells.
    /// </summary>
    public const int BOARD_WIDTH = 11;

    public const float FLICK_GESTURE_THRESHOLD = 0.1f; // The offset threshold for a swipe to start.
    public const float FLICK_GESTURE_FLICK_TIME = 1; // The time for a swipe.
    public const float FLICK_GESTURE_MIN_DISTANCE = 0.1f; // The min distance to be considered a swipe

    // Paths to Configs that need to persist after compilation.
    public const string RELEASE_PROGRESSION_CONFIG = "ProgressionConfig";
    /// <summary>
    /// Combined with RELEASE_PROGRESSION_CONFIG into the Resources path used to load the default
    /// progression. Renaming either breaks that load.
    /// </summary>
    public const string PROGRESSION_CONFIG_RELATIVE_PATH = "Configs/Match3/Progression";
    public const string STAGES_CONFIG_RELATIVE_PATH = "Configs/Match3/Stages";
    public const string PIECES_CONFIG_PATH = "Configs/Match3/General/PiecesConfig";
    public const string PATTERNS_CONFIG_PATH = "Configs/Match3/Patterns/Patterns";
    public const string PRESWAP_PATTERNS_CONFIG_PATH = "Configs/Match3/Patterns/PreSwapPatterns/PreSwapPatterns";
    public const string TREASURES_CONFIG_PATH = "Configs/Match3/General/TreasuresConfig";
    public const string NEW_DAY_FX_PATH = "Prefabs/CityBuilding/NewDayEffect";
    public const string NEW_CHAPTER_FX_PATH = "Prefabs/CityBuilding/NewChapterEffect";
    // End Paths to Configs.

    // Testing paths.
    public const string TEST_RESOURCES = "TestResources/";
    // End testing paths.
    public const string TEST_STAGES = "TestResources/";

    // Number of shuffles a player is allowed t have befor ethe game ends because no moves are possible
    public const int SHUFFLES_TO_GAMEOVER = 2;

    // Frames Delayed between combos in CreateSpecialPieceTask
    public const int DELAY_BETWEEN_COMBO_FX = 25;

    // Frames of animation towait to destroy the tile after popsicle squish
    // This is to show the player that the piece has given its reward while letting the popsicle squish end
    public const int BOOSTER_ANIMATION_TIME = 25;
    
    // Delay between the start of each rainbow blot's fall.
    public const int DELAY_BETWEEN_RAINBOW_BOLTS = 4;

    // Delay before starting to destroy tiles once the show ends
    public const int DELAY_BEFORE_RAINBOW_DESTROY = 40;

    // Bonus Special Pieces left after the last round in level; gives the
    // user a chance to make more specials, and hence more combos.
    public const int BONUS_SPECIAL_PIECES_PER_ROUND = 7;

    // Ends Game Bonus Score
    public const int END_GAME_BONUS_COIN = 5;
   
    // Gold boost for completing hard levels
    public const float HARD_LEVEL_BONUS_MULTIPLIER = 2.0f;
    
    // For the "Get boost for x0 coins" buttons on pregame booster bar
    public const int InitialBoosterPregameAmount = 3; 
    #endregion

    #region GridPieces IDs
    public const int TWIG_LVL_2_ID = 47;
    public const int TWIG_LVL_1_ID = 46;
    public const int GRASS_LVL_2_ID = 36;
    public const int GRASS_LVL_1_ID = 11;
    public const int PEARL_LVL_3_ID = 50;
    public const int PEARL_LVL_2_ID = 49;
    public const int PEARL_LVL_1_ID = 48;

    public const int BOX_LVL_1_ID = 31;
    public const int BOX_LVL_2_ID = 32;
    public const int BOX_LVL_3_ID = 33;
    public const int BOX_LVL_4_ID = 34;
    public const int BOX_LVL_5_ID = 35;

    /// <summary>
    /// Piece IDs must match the IDs stored in the pieces config. The numbers are not contiguous, so
    /// do not derive one level from another.
    /// </summary>
    public const int COCONUT_ID = 38;

    public const int CHAIN_ID = 9;
    #endregion

    /// <summary>
    /// Static, not const, so it can be changed at run time.
    /// </summary>
    public static int LAST_STAGE = 563;

    /// <summary>
    /// Kept in ascending order, from 7 up to 60.
    /// </summary>
    public static readonly int[] ratingStages = new int[] { 7, 12, 20, 36, 48, 60 };
}

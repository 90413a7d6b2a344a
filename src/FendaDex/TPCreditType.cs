namespace FendaDex
{
	/// <summary>
	/// Static TP Credit constants.
	/// </summary>
	public struct TPCreditType
    {
		// player's SC (soft currency) credit type
        public const string playerSC = "playerSC";

        /// <summary>
        /// Each string equals its constant's name. The string is the credit key itself, so changing
        /// it means credits kept under the old key no longer match it.
        /// </summary>
        public const string inGameBooster_POPSICLE = "inGameBooster_POPSICLE";
		public const string inGameBooster_POPSICLE_LINE = "inGameBooster_POPSICLE_LINE";
		public const string inGameBooster_RAINBOW = "inGameBooster_RAINBOW";

		public const string preGameBooster_RAINBOW = "preGameBooster_RAINBOW";
		public const string preGameBooster_LINE_AREA = "preGameBooster_LINE_AREA";
		public const string preGameBooster_MORE_MOVES = "preGameBooster_MORE_MOVES";

		// player's lives credit type
        public const string playerLives = "playerLives";

		// player's HC (hard currency) credit type
		public const string playerShells = "playerShells";
		public const string preGameBooster_DOUBLE_AREA = "preGameBooster_DOUBLE_AREA";
		public const string preGameBooster_DOUBLE_LINE = "preGameBooster_DOUBLE_LINE";
		public const string preGameBooster_RAINBOW_AREA = "preGameBooster_RAINBOW_AREA";
	}
}

/*
 * Shared string names for a test safe-area toggle, the four safe-area edge values and a flag for
 * updating every frame, kept in one place so every reader and writer uses the same name.
 */
namespace FendaDex
{
	public static class TPSafeAreaConstants
	{
		public const string USE_TEST_SAFE_AREA = "UseTestSafeArea";
		public const string SAFE_AREA_LEFT = "SafeAreaLeft";
		public const string SAFE_AREA_BOTTOM = "SafeAreaBottom";
		public const string SAFE_AREA_RIGHT = "SafeAreaRight";
		public const string SAFE_AREA_TOP = "SafeAreaTop";
		public const string UPDATE_EVERY_FRAME = "UpdateEveryFrame";
	}

}

/*
 * Exposes two fixture version numbers, one for the game and one named TPFixtureVersion.
 */
namespace FendaDex.Fixture
{
	public interface IFixtureVersionsProvider
	{
		int GameFixtureVersion { get; }

		int TPFixtureVersion { get; }
	}
}

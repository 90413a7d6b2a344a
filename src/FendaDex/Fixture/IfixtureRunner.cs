/*
 * Runs one provider's fixtures under an identifier and returns a bool result.
 */
namespace FendaDex.Fixture
{
	internal interface IFixtureRunner
	{
		bool Run(IFixturesProvider fixtureProvider, string providerIdentifier);
	}
}

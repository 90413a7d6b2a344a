/*
 * The three answers to a rating prompt, logged through app analytics.
 */
namespace FendaDex.App
{
	public enum RatingValue
	{
		Rate,
		Later,
		Never
	}
}

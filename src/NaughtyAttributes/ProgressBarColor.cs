/*
 * Lists the nine colour choices for a progress bar.
 */
namespace NaughtyAttributes
{
	public enum ProgressBarColor
	{
		Red,
		Pink,
		Orange,
		Yellow,
		Green,
		Blue,
		Indigo,
		Violet,
		White
	}
}

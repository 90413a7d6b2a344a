namespace NaughtyAttributes
{
	/// <summary>
	/// Type of InfoBox
	/// </summary>
	public enum InfoBoxType
	{
		/// <summary>
		/// Values are 0, 1 and 2 in declared order; reordering changes stored values.
		/// </summary>
		Normal,
		Warning,
		Error
	}
}

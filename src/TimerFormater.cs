/// <summary>
/// Formats a TimeSpan as text in one of two styles. In the dynamic style it picks the largest unit
/// that is at least 1 and writes it with the next smaller unit, each with a localized label. In the
/// other style it writes zero-padded hours, minutes and seconds separated by colons. FormatTime
/// drops any unit below 1.
/// </summary>
public class TimerFormater
{
	public  const string DYNAMIC_DELIMITER = "dynamicDelimiter";
	private const char   TWO_DOTS_TEXT     = ':';

	private const string DAY_SYMBOL_LOCALE_KEY    = "time_label_day";
	private const string HOUR_SYMBOL_LOCALE_KEY   = "time_label_hour";
	private const string MINUTE_SYMBOL_LOCALE_KEY = "time_label_minute";
	private const string SECONDS_SYMBOL_LOCALE_KEY = "time_label_seconds";

	private const string TIME_UNIT_FORMAT = "{0}{1}{2}";
	private const string WHITE_SPACE      = " ";

	public static string FormatTimer(System.TimeSpan span, string formatType = "", int numberOfFields = 0)
	{
		// Minute and Second are read from this DateTime. The span must not be negative, since
		// DateTime rejects negative ticks.
		System.DateTime timeSpan     = new System.DateTime(span.Ticks);
		System.Text.StringBuilder pf = new System.Text.StringBuilder();

		if (formatType.Equals(DYNAMIC_DELIMITER))
		{
			if (span.Days >= 1)
			{
				pf.Append(FormatTime(span.Days, DAY_SYMBOL_LOCALE_KEY, WHITE_SPACE));
				// If hours are zero, only the day part is written, and it keeps its trailing
				// space.
				pf.Append(FormatTime(span.Hours, HOUR_SYMBOL_LOCALE_KEY));
			}
			else if (span.Hours >= 1)
			{
				pf.Append(FormatTime(span.Hours, HOUR_SYMBOL_LOCALE_KEY, WHITE_SPACE));
				pf.Append(FormatTime(span.Minutes, MINUTE_SYMBOL_LOCALE_KEY));
			}
			else if (span.Minutes >= 1)
			{
				pf.Append(FormatTime(span.Minutes, MINUTE_SYMBOL_LOCALE_KEY, WHITE_SPACE));
				pf.Append(FormatTime(span.Seconds, SECONDS_SYMBOL_LOCALE_KEY));
			}
			else if (span.Seconds >= 1)
			{
				// Under one second nothing matches, so the result is empty.
				pf.Append(FormatTime(span.Seconds, SECONDS_SYMBOL_LOCALE_KEY));
			}
		}
		else
		{
			// Days are folded into hours, so 1 day 2h 5m 9s gives "26:05:09". A span under an hour
			// gives "05:09".
			if (span.Hours + (span.Days * 24) > 0)
			{
				pf.Append((span.Hours + (span.Days * 24)).ToString("D2"));
				pf.Append(TWO_DOTS_TEXT);
				pf.Append(timeSpan.Minute.ToString("D2"));
				pf.Append(TWO_DOTS_TEXT);
			}
			else
			{
				pf.Append(timeSpan.Minute.ToString("D2"));
				pf.Append(TWO_DOTS_TEXT);
			}

			pf.Append(timeSpan.Second.ToString("D2"));
		}

		return pf.ToString();
	}

	private static string FormatTime(int timeUnit, string locale, string appendChar = "")
	{
		// For example, 3 with a label and " " gives "3", then the translated label, then a space.
		// Units below 1 give an empty string.
		return timeUnit >= 1 ? string.Format(TIME_UNIT_FORMAT, timeUnit, I2.Loc.LocalizationManager.GetTermTranslation(locale), appendChar) : string.Empty;
	}
}

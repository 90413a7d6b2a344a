/*
 * Formats integer prices as currency using the "C" format of defaultCulture, a shared static that
 * is US English unless reassigned.
 */
using System.Globalization;

public static class CurrencyCultures
{
    public static readonly CultureInfo UnitedKingdom = CultureInfo.GetCultureInfo("en-GB");
    public static readonly CultureInfo UnitedStates = CultureInfo.GetCultureInfo("en-US");

    public static CultureInfo defaultCulture = CurrencyCultures.UnitedStates;

    public static string GetPriceString(int price)
    {
        return price.ToString("C", defaultCulture);
    }
}

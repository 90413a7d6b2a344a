/*
 * Formats integer prices as currency text in a shared, reassignable culture that starts as US
 * English, so 5 becomes "$5.00".
 */
namespace FendaDex
{
    using System.Globalization;

    public static class CurrencyCultures
    {
        public static readonly CultureInfo UnitedKingdom = CultureInfo.GetCultureInfo("en-GB");
        public static readonly CultureInfo UnitedStates = CultureInfo.GetCultureInfo("en-US");
        public static CultureInfo defaultCulture = CurrencyCultures.UnitedStates;
        public static string GetPriceString(int price)
        {
            return price.ToString("C",defaultCulture);
        }
    }
}

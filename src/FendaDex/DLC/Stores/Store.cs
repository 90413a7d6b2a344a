namespace FendaDex.DLC.Stores
{
    /// <summary>
    /// The stores DLC content is published for; the lower-case names are the folder and query
    /// names, as for FendaDex.Store.
    /// </summary>
    public enum Store
    {
        google,
        apple,
        amazon
    }
}

namespace FendaDex.DLC.Stores
{
    /// <summary>
    /// Named only by DLCManager's using alias, which nothing reads; the stores are FendaDex.Store.
    /// </summary>
    public enum Store
    {
    }
}

namespace FendaDex.Shop
{
    /// <summary>
    /// An IAP manager that TalriDor also runs as a module.
    /// </summary>
    internal interface IIAPManagerComponent : IIAPManager, ITPAppComponent
    {
    }
}

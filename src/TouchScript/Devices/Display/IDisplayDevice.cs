/*
 * Describes a display by name and DPI, both settable.
 */
namespace TouchScript.Devices.Display
{
    public interface IDisplayDevice
    {
        string Name { get; set; }
        float DPI { get; set; }
    }
}

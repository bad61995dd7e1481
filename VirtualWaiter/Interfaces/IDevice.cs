/*
 * Declares a contract that returns a device identifier as a string.
 */
namespace VirtualWaiter.Interfaces
{
    public interface IDevice
    {
        string GetIdentifier();
    }
}

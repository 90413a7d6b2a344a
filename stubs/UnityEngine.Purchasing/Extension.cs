// Stand-in for Unity Purchasing (UnityEngine.Purchasing.Extension): the purchasing-module interface.
namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

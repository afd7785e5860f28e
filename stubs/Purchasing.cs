// Stand-in for Unity IAP (UnityEngine.Purchasing): ShopControl only imports the namespace.
namespace UnityEngine.Purchasing { }

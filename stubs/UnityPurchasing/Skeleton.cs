// Stand-in for Unity IAP (billing, answers unpaid): declaration skeleton, to be filled (issue 6).
namespace UnityEngine.Purchasing
{
	public interface IStoreListener { }
	public interface IStoreController { }
	public interface IExtensionProvider { }
	public interface IAppleExtensions { }
	public class Product { }
	public class PurchaseEventArgs { }
	public enum PurchaseFailureReason { }
	public enum PurchaseProcessingResult { }
	public enum InitializationFailureReason { }
}

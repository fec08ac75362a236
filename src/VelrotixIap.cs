using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.Purchasing;
using Newtonsoft.Json;

/// <summary>
/// Registers every shop in-app item as a consumable and forwards store receipts so the server can
/// check package purchases.
/// </summary>
public class VelrotixIap: MonoBehaviour, IStoreListener
{
	private static VelrotixIap instance = null;
    public static VelrotixIap Instance
    {
		get { 
			if(null == instance) {
				instance = (VelrotixIap) FindObjectOfType(typeof(VelrotixIap));
				if(null == instance) {
					
				}
			}
			return instance;
		}
	}

    private IStoreController m_StoreController;          // The Unity Purchasing system.
    private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
	
	private static Action<bool> auz;
	
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			
			// Product ids come from DataBase, so DataBase has to be loaded before this Start runs.
			foreach(var sh in DataBase.Instance.shop_inappList)
			{
				builder.AddProduct(sh.Value.productid, ProductType.Consumable);
			}
            UnityPurchasing.Initialize(this, builder);
        }
    }

    private bool isInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Calls made before initialization, or for unknown or unavailable ids, are silently ignored.
    /// </summary>
    public void BuyProduct(string productID)
    {
        // If Purchasing has been initialized ...
        if (isInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productID);
			
            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            { 
                m_StoreController.InitiatePurchase(product);
            }
			
        }
    }
	
	public void restorePurchases()
    {
        if (!isInitialized())
        {
            return;
        }

        // Fetch the Apple store-specific subsystem.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((bool result) => {
							
            });
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
		
        // Both references have to be set before isInitialized reports true.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
		
    }


    /// <summary>
    /// Complete is returned on every path, so the store never redelivers a purchase. Packages still
    /// depend on the BuyPackage request that was started.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
			// On iOS the receipt wrapper's Payload is forwarded as is, with empty json and
			// signature slots.
			Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(args.purchasedProduct.receipt);
			
			foreach(var sh in DataBase.Instance.shop_inappList)
			{
				if(string.Equals(args.purchasedProduct.definition.id, sh.Value.productid))
				{
					// Matching items that are not of packtype "pack" are completed without any
					// server call.
					if(sh.Value.packtype == "pack")
						SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyPackage("apple", sh.Value.packcode, sh.Value.price, string.Empty, string.Empty, dict["Payload"]));
					return PurchaseProcessingResult.Complete;
				}
			}
        }
		
		if (Application.platform == RuntimePlatform.Android)
		{
			Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(args.purchasedProduct.receipt);
			// On Android the Payload is itself JSON, carrying the Google purchase data under json
			// and signature. The transaction id goes in the last slot.
			Dictionary<string, string> dict2 = JsonConvert.DeserializeObject<Dictionary<string, string>>(dict["Payload"]);
			
			foreach(var sh in DataBase.Instance.shop_inappList)
			{
				if(string.Equals(args.purchasedProduct.definition.id, sh.Value.productid))
				{
					if(sh.Value.packtype == "pack")
						SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyPackage("google", sh.Value.packcode, sh.Value.price, dict2["json"].ToString(), dict2["signature"].ToString(), dict["TransactionID"].ToString()));
					return PurchaseProcessingResult.Complete;
				}
			}
		}
		
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
    }
}

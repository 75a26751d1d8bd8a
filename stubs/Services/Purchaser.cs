// Stand-in for the game's Unity IAP purchaser (store billing, an outside service that cannot be had here): never initialized, every purchase fails, a restore finds nothing.
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace IAP
{
    public class Purchaser : MonoBehaviour
    {
        public static Action<string> OnProductPurchased;
        public static Action<string> OnPurchaseFail;
        public static Action<bool> OnRestoreDone;

        public static bool IsInitialized()
        {
            return false;
        }

        public void BuyProductID(string productId)
        {
            Debug.Log("Billing: no store, purchase of " + productId + " fails");
            if (OnPurchaseFail != null)
            {
                OnPurchaseFail(productId);
            }
        }

        public void RestorePurchases()
        {
            Debug.Log("Billing: no store, nothing to restore");
            if (OnRestoreDone != null)
            {
                OnRestoreDone(true);
            }
        }

        public Product GetProduct(string productId)
        {
            return new Product();
        }

        public static void ReportPurchaseForTest(string productId)
        {
            if (OnProductPurchased != null)
            {
                OnProductPurchased(productId);
            }
        }
    }
}

/*
 * Subscribes to the store manager's billing and purchase events while enabled. It records billing
 * support in a static flag, which ChapterSelectionMenuHandler.CanBuySeasonPass reads. A successful
 * purchase of the season pass product finds the scene's SeasonPassBook and unlocks it. Failed
 * purchases are only logged.
 */
using UnityEngine;

namespace IAP
{
    /// <summary>
    /// Listens to the store: billing becomes ready after GoogleIAB.init (AndroidAIOPSetup), and a paid
    /// purchase of the season pass unlocks it (SeasonPassBook.Unlock).
    /// </summary>
    public class PurchaseListener : MonoBehaviour
    {
        public const string SeasonPassProduct = "com.melvifen.lightapprentice.inapp.001";

        public static bool BillingSupported;

        void OnEnable()
        {
            // Reset on each enable, so the flag turns true only after a billing event received
            // since then.
            BillingSupported = false;
            GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
            GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
        }

        void OnDisable()
        {
            // Removing the handlers stops the static events from calling a disabled or destroyed
            // listener.
            GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
            GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent -= PurchaseFailedEvent;
        }

        void BillingSupportedEvent()
        {
            BillingSupported = true;
        }

        void PurchaseSucceededEvent(GooglePurchase purchase)
        {
            Debug.Log("Purchased " + purchase.productId);

            // Purchases of any other product id are logged and nothing else.
            if (purchase.productId == SeasonPassProduct)
            {
                ((SeasonPassBook)FindObjectOfType(typeof(SeasonPassBook))).Unlock();
            }
        }

        void PurchaseFailedEvent(string error, int response)
        {
            Debug.Log("Purchase failed: " + error);
        }
    }
}

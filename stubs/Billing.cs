// Stands in for Xamarin.InAppBilling (Google Play in-app billing), only what MUAdv.AndroidIAP calls.
// The store is reached and every purchase answers unpaid; only a test, by setting
// InAppBillingHandler.SimulatePurchased, makes a purchase succeed.
using System;
using Android.App;

namespace Xamarin.InAppBilling
{
    public static class ItemType
    {
        public const string Product = "inapp";
    }

    public class Purchase
    {
        public string ProductId { get; set; }
    }

    public enum InAppBillingErrorType
    {
        UnknownError
    }

    public class InAppBillingServiceConnection
    {
        public delegate void OnConnectedDelegate();
        public delegate void OnInAppBillingErrorDelegate(InAppBillingErrorType error, string message);

        public event OnConnectedDelegate OnConnected;
        public event OnInAppBillingErrorDelegate OnInAppBillingError;

        public InAppBillingServiceConnection(Activity activity, string publicKey)
        {
        }

        public bool Connected { get; private set; }
        public InAppBillingHandler BillingHandler { get; private set; }

        public void Connect()
        {
            Connected = true;
            BillingHandler = new InAppBillingHandler();
            if (OnConnected != null)
                OnConnected();
        }

        public void Disconnect()
        {
            Connected = false;
        }
    }

    public class InAppBillingHandler
    {
        // Only a test sets this.
        public static bool SimulatePurchased { get; set; }

        public delegate void OnProductPurchasedDelegate(int response, Purchase purchase, string purchaseData, string purchaseSignature);
        public delegate void OnProductPurchaseErrorDelegate(int responseCode, string sku);
        public delegate void OnUserCanceledDelegate();

        public event OnProductPurchasedDelegate OnProductPurchased;
        public event OnProductPurchaseErrorDelegate OnProductPurchasedError;
        public event OnUserCanceledDelegate OnUserCanceled;

        public void BuyProduct(string sku, string itemType, string payload)
        {
            // Answers at once, on the calling thread, with no store screen; the library shows
            // Google Play's purchase screen and answers only after the result returns to the
            // activity.
            Console.WriteLine("[Store] buy " + sku + ": " + (SimulatePurchased ? "paid" : "not paid"));
            if (SimulatePurchased)
            {
                if (OnProductPurchased != null)
                    OnProductPurchased(0, new Purchase { ProductId = sku }, string.Empty, string.Empty);
            }
            else if (OnProductPurchasedError != null)
                OnProductPurchasedError(6, sku);
        }

        public bool ConsumePurchase(Purchase purchase)
        {
            return true;
        }
    }
}

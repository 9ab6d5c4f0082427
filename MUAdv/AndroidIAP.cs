using System;
using Microsoft.Xna.Framework;
using Xamarin.InAppBilling;

namespace MUAdv
{
    // Buys a product from the store (in-app billing) and tells the caller whether it was paid.
    public static class AndroidIAP
    {
        // The store listing's licence key (from the publisher's console) goes here.
        const string publicKey = "";

        // Returns false when the store can't be reached; otherwise onResult gets the answer of the purchase.
        public static bool BuyProduct(string productId, bool consumable, Action<bool> onResult)
        {
            bool storeReached = true;
            InAppBillingServiceConnection connection = new InAppBillingServiceConnection(Game.Activity, publicKey);
            connection.OnInAppBillingError += (error, message) =>
            {
                storeReached = false;
            };
            connection.OnConnected += () =>
            {
                connection.BillingHandler.OnProductPurchased += (response, purchase, purchaseData, purchaseSignature) =>
                {
                    // consumable products (gems) can be bought again once consumed
                    if (consumable)
                        connection.BillingHandler.ConsumePurchase(purchase);
                    connection.Disconnect();
                    onResult(true);
                };
                connection.BillingHandler.OnProductPurchasedError += (responseCode, sku) =>
                {
                    connection.Disconnect();
                    onResult(false);
                };
                connection.BillingHandler.OnUserCanceled += () =>
                {
                    connection.Disconnect();
                    onResult(false);
                };
                connection.BillingHandler.BuyProduct(productId, ItemType.Product, productId);
            };
            connection.Connect();

            return storeReached;
        }
    }
}

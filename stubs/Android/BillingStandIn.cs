// Stand-in for the game's Java billing helper co.cyrevex.cyrevexsdk.IAPHelper: setup finishes, products are listed with a price, every purchase fails unpaid; answers are sent by name to the IAPHelper GameObject on the game thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class BillingStandIn
    {
        // The GameObject the answers are sent to; Host: each product's price in USD (DefaultPrice when not listed).
        const string ReceiverName = "IAPHelper";
        const float DefaultPrice = 3.99f;
        public static readonly Dictionary<string, float> Prices = new Dictionary<string, float>();
        // Host: every product the game tried to buy.
        public static readonly List<string> PurchaseAttempts = new List<string>();

        // Host (tests only): the store reports the product as bought.
        public static void CompletePurchaseForTest(string sku)
        {
            Send("OnPurchasedItem", sku);
        }

        // Host: back to the defaults, nothing attempted.
        public static void Reset()
        {
            Prices.Clear();
            PurchaseAttempts.Clear();
        }

        // {"products":[{"index","name","price","priceFull","currency"}...]} as the game's IAPProducts reads it.
        internal static string ProductsJson(List<string> skus)
        {
            var products = new List<string>();
            for (int i = 0; i < skus.Count; i++)
            {
                float price = Prices.ContainsKey(skus[i]) ? Prices[skus[i]] : DefaultPrice;
                string amount = price.ToString("0.00", CultureInfo.InvariantCulture);
                products.Add("{\"index\":" + i + ",\"name\":" + System.Text.Json.JsonSerializer.Serialize(skus[i]) + ",\"price\":" + amount + ",\"priceFull\":\"$" + amount + "\",\"currency\":\"USD\"}");
            }
            return "{\"products\":[" + string.Join(",", products) + "]}";
        }

        // Like the Java side's UnitySendMessage: delivered on the next frame, a warning when the object is missing.
        internal static void Send(string message, string argument)
        {
            Engine.Post(() =>
            {
                GameObject target = GameObject.Find(ReceiverName);
                if (target == null) Debug.LogWarning("SendMessage: object " + ReceiverName + " not found!");
                else target.SendMessage(message, argument);
            });
        }
    }

    // The Java object the game creates; each call answers through BillingStandIn.
    class BillingHelperStandIn : JavaStandIn
    {
        internal override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "SetPublicKey":
                case "OnResume":
                    return null;
                case "Initialize":
                    BillingStandIn.Send("OnBillingClientSetupFinished", "OK");
                    return null;
                case "SetupProducts":
                    BillingStandIn.Send("OnRequestProductsResponse", BillingStandIn.ProductsJson(((object[])args[0]).Cast<string>().ToList()));
                    return null;
                case "BuyItem":
                    BillingStandIn.PurchaseAttempts.Add((string)args[0]);
                    BillingStandIn.Send("OnFailedPayment", "UNPAID: " + args[0]);
                    return null;
                default:
                    throw JavaClasses.NoSuchMethod("co.cyrevex.cyrevexsdk.IAPHelper", method);
            }
        }
    }
}

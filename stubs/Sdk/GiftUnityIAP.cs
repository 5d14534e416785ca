// Stand-in for the maker's billing SDK (GiftUnityIAP, over the platform store). There is no store
// here: initialisation succeeds with no products, no subscription is ever active, and every
// purchase is answered unpaid on a later frame. Only a test may make the next purchase pay, through
// GiftIAPController.TestPaysNextPurchase.

using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;

namespace GiftUnityIAP
{
    public enum GiftIAPInitializeStatu
    {
        InitializeSuccess,
    }

    public enum GiftIAPPurchaseErrorCode
    {
        PurchaseSuccess,
        InvalidReceipt,
        PurchaseFailed,
    }

    public class GiftUnityIAPConfigModel
    {
        public string ProductID;
        public string SKU;
        public ProductType IAPType;
    }

    public class GiftIAPPurchaseResult
    {
        public bool Result;
        public GiftIAPPurchaseErrorCode ErrorCode;
        public string ErrorMessage;

        public static GiftIAPPurchaseResult OKResult()
        {
            return new GiftIAPPurchaseResult() { Result = true, ErrorCode = GiftIAPPurchaseErrorCode.PurchaseSuccess, ErrorMessage = string.Empty };
        }
    }

    public class GiftIAPController
    {
        /// <summary>
        /// Only tests set this: when true, the next purchase is answered paid (and the switch goes
        /// back to false).
        /// </summary>
        public static bool TestPaysNextPurchase;

        private static GiftIAPController s_Instance;

        public static GiftIAPController Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GiftIAPController();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// Reports success on the next frame (no store: the products are not loaded).
        /// </summary>
        public void StartInitialization(List<GiftUnityIAPConfigModel> products, Action<GiftIAPInitializeStatu, string> callback)
        {
            Player.Post(() => callback(GiftIAPInitializeStatu.InitializeSuccess, string.Empty));
        }

        /// <summary>
        /// Answers on the next frame: unpaid, unless a test set TestPaysNextPurchase.
        /// </summary>
        public void PurchaseWithSKU(string sku, Action<GiftIAPPurchaseResult, Product> callback)
        {
            bool pays = TestPaysNextPurchase;
            TestPaysNextPurchase = false;
            GiftIAPPurchaseResult result = pays ? GiftIAPPurchaseResult.OKResult() : new GiftIAPPurchaseResult()
            {
                Result = false,
                ErrorCode = GiftIAPPurchaseErrorCode.PurchaseFailed,
                ErrorMessage = "Purchase not completed",
            };
            // The product a test's paid purchase is made with: no store sets its price here.
            Product product = pays ? new Product() { metadata = new ProductMetadata() } : null;
            Player.Post(() => callback(result, product));
        }

        /// <summary>
        /// No store product is loaded here: always null.
        /// </summary>
        public Product GetProductWithSKU(string sku)
        {
            return null;
        }

        /// <summary>
        /// No subscription is active here: always false.
        /// </summary>
        public bool IsSubscriptionActive(string sku)
        {
            return false;
        }
    }
}

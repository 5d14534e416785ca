using GiftUnityIAP;
using UnityEngine.Purchasing;

/// <summary>
/// What a purchase's caller is told: the store's result and the product (null when unknown).
/// </summary>
public delegate void PurchaseResultHandler(GiftIAPPurchaseResult result, Product product);

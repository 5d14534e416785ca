using UnityEngine;
using System;
using System.Collections.Generic;
using GiftUnityIAP;
using UnityEngine.Purchasing;
using Facebook.Unity;
using GiftGameSetup;

public class PurchaseManager : MonoSingleton<PurchaseManager>
{
	private GiftIAPController m_IAPController { get { return GiftIAPController.Instance; } }
	private PurchaseResultHandler m_PurchseFinished;
	private static string m_LocalVIPKey = "LetMeOutLocalVIPKey";

	private bool m_Is_Vip;

    public event Action VIPActivated;
    public event Action VIPDeactivated;
    public bool Is_Vip { get { return m_Is_Vip; } }

    public bool IsInitSuccess;
    private DateTime m_InitTime;

    // Use this for initialization
    void Start ()
	{
		m_Is_Vip = Convert.ToBoolean (PlayerPrefs.GetInt (m_LocalVIPKey, Convert.ToInt16 (false)));
	    if (m_Is_Vip)
	    {
	        if (VIPActivated != null)
	        {
	            VIPActivated();
	        }
	    }
	    else
	    {
	        if (VIPDeactivated != null)
	        {
	            VIPDeactivated();
	        }
	    }
    }

    #region IAP
    public void InitPurchaseData()
    {
        try
        {
            List<GiftUnityIAPConfigModel> tempJson = new List<GiftUnityIAPConfigModel>();
            foreach (var itemProd in GameSetup.appConfig.ConsumableProducts)
            {
                GiftUnityIAPConfigModel tempModel = new GiftUnityIAPConfigModel();
                tempModel.ProductID = itemProd.ProductId;
                tempModel.SKU = itemProd.SKU;
                tempModel.IAPType = UnityEngine.Purchasing.ProductType.Consumable;

                tempJson.Add(tempModel);
            }

            foreach (var itemProd in GameSetup.appConfig.NonConsumableProducts)
            {
                GiftUnityIAPConfigModel tempModel = new GiftUnityIAPConfigModel();
                tempModel.ProductID = itemProd.ProductId;
                tempModel.SKU = itemProd.SKU;
                tempModel.IAPType = UnityEngine.Purchasing.ProductType.NonConsumable;

                tempJson.Add(tempModel);
            }

            foreach (var itemProd in GameSetup.appConfig.SubscriptionProducts)
            {
                GiftUnityIAPConfigModel tempModel = new GiftUnityIAPConfigModel();
                tempModel.ProductID = itemProd.ProductId;
                tempModel.SKU = itemProd.SKU;
                tempModel.IAPType = UnityEngine.Purchasing.ProductType.Subscription;

                tempJson.Add(tempModel);
            }
            m_IAPController.StartInitialization(tempJson, InitCallBack);
            m_InitTime = DateTime.Now;
        }
        catch (Exception)
        {
            return;
        }
    }

    public void JieSuo()
    {
        // 解锁
        m_Is_Vip = true;
        if (VIPActivated != null)
        {
            VIPActivated();
        }
        NotificationCenter.DefaultCenter.PostNotification(this, "LetMeOut_Purchase_Success");
    }
    #endregion

    #region Purchase
    public void OnClickPurchase(string sku, PurchaseResultHandler purchseResult)
    {
        FB.LogAppEvent("fb_mobile_initiated_checkout");
        AppsFlyer.trackRichEvent("initiated_checkout", new Dictionary<string, string>());
        if (GameSetup.InDebugMode)
        {
            m_Is_Vip = true;
            if (VIPActivated != null)
            {
                VIPActivated();
            }
            NotificationCenter.DefaultCenter.PostNotification(this, "LetMeOut_Purchase_Success");
            if (purchseResult != null)
            {
                purchseResult(GiftIAPPurchaseResult.OKResult(), null);
            }
        }
        else
        {
            m_PurchseFinished = purchseResult;
            m_IAPController.PurchaseWithSKU(sku, PurchaseSubscriptionResultCallBack);
        }
    }

    public Product GetProduct(string sku)
    {
        return m_IAPController.GetProductWithSKU(sku);
    }
	#endregion

	#region CallBack
	private void InitCallBack(GiftIAPInitializeStatu statu, string msg)
	{
	    if (!GameSetup.InDebugMode)
	    {
	        if (statu == GiftIAPInitializeStatu.InitializeSuccess)
	        {
	            IsInitSuccess = true;
	            m_Is_Vip = m_IAPController.IsSubscriptionActive(null);
	            PlayerPrefs.SetInt(m_LocalVIPKey, Convert.ToInt16(m_Is_Vip));
	            if (m_Is_Vip)
	            {
	                if (VIPActivated != null)
	                {
	                    VIPActivated();
	                }
	            }
	            else
	            {
	                if (VIPDeactivated != null)
	                {
	                    VIPDeactivated();
	                }
	            }
	            NotificationCenter.DefaultCenter.PostNotification(this, "LetMeOut_Purchase_Success");
	        }
	    }
	    else
	    {
	        IsInitSuccess = true;
	    }
        var cost = (DateTime.Now - m_InitTime);
	    var result = statu == GiftIAPInitializeStatu.InitializeSuccess ? "sucess" : "failed";
	    Singleton<EventLogger>.Instance.LogEvent("load_iap_result", new Dictionary<string, string>()
	    {
	        {"result", result},
            {"time_since_launch",Mathf.CeilToInt((float)cost.TotalSeconds).ToString()}
	    });
    }

    private void PurchaseSubscriptionResultCallBack(GiftIAPPurchaseResult result, Product product)
    {
        if (result.Result)
        {
            FB.LogAppEvent("fb_mobile_purchase");
            AppsFlyer.trackRichEvent("purchased", new Dictionary<string, string>());
            m_Is_Vip = true;
            PlayerPrefs.SetInt(m_LocalVIPKey, Convert.ToInt16(m_Is_Vip));
            if (VIPActivated != null)
            {
                VIPActivated();
            }
            if (product != null)
            {
                Singleton<EventLogger>.Instance.LogEvent("buy_subscription", "resultinfo", product.metadata.localizedPriceString + "_ok");
            }
            NotificationCenter.DefaultCenter.PostNotification(this, "LetMeOut_Purchase_Success");
        }
        else
        {
            if (product != null)
            {
                Singleton<EventLogger>.Instance.LogEvent("buy_subscription", "resultinfo", product.metadata.localizedPriceString + "_" + result.ErrorMessage);
            }
        }
        if (m_PurchseFinished != null)
        {
            m_PurchseFinished(result, product);
            m_PurchseFinished = null;
        }
    }

    #endregion
    public void OnCoinPurchase(string sku, PurchaseResultHandler purchseResult)
    {
        m_PurchseFinished = purchseResult;
        m_IAPController.PurchaseWithSKU(sku, PurchaseCoinResultCallback);
    }

    private void PurchaseCoinResultCallback(GiftIAPPurchaseResult result, Product product)
    {
        if (result.Result)
        {
            FB.LogAppEvent("fb_mobile_purchase");
            AppsFlyer.trackRichEvent("purchased", new Dictionary<string, string>());
        }

        if (m_PurchseFinished != null)
        {
            m_PurchseFinished(result, product);
            m_PurchseFinished = null;
        }
    }
}

using System;
using System.Collections.Generic;
using GiftGameSetup;
using UnityEngine;

/// <summary>
/// The start of the program: the host adds it to a new object. Awake sets up what the start scene
/// held (instances, the shared hooks object, the store's product list, the network observer), signs in
/// and opens the loading screen, which hears from the sign-in that the main scene is coming.
/// </summary>
public class GameSetup : MonoBehaviour
{
    private const string sCommonFeaturesConfigPrefab = "Prefabs/LMGCommonFeaturesConfig";
    private const string sMainSceneName = "SliderCarHomeView";

    /// <summary>
    /// Stays false: what it guards (the store check, sandbox purchases) stays in force.
    /// </summary>
    public static bool InDebugMode = false;
    public static string AppName = "SysaVo";
    public static AppConfig appConfig;

    /// <summary>
    /// Raised with the main scene's name and whether signing in succeeded.
    /// </summary>
    public static event Action<string, bool> WillIntoMainScene;

    void Awake()
    {
        SetUpShared();
        new GameObject("NetworkObserve").AddComponent<NetworkObserve>();
        WindowManagerV2.ShowView("SliderCarLoadingView");
    }

    /// <summary>
    /// What every start needs before its first screen: the scene's camera, the instances, the shared
    /// hooks object, the store's product list, and the sign-in.
    /// </summary>
    public static void SetUpShared()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        InstanceHolder.Init();
        Instantiate(Resources.Load<GameObject>(sCommonFeaturesConfigPrefab)).name = "LMGCommonFeaturesConfig";
        appConfig = new AppConfig()
        {
            ConsumableProducts = new List<AppProduct>()
            {
                new AppProduct() { ProductId = "coins_pack_1", SKU = "coins_pack_1" },
                new AppProduct() { ProductId = "coins_pack_2", SKU = "coins_pack_2" },
                new AppProduct() { ProductId = "coins_pack_3", SKU = "coins_pack_3" },
                new AppProduct() { ProductId = "coins_pack_4", SKU = "coins_pack_4" },
                new AppProduct() { ProductId = "gift_bag_1", SKU = "gift_bag_1" },
            },
            SubscriptionProducts = new List<AppProduct>()
            {
                new AppProduct() { ProductId = "subscription_vipweek", SKU = "subscription_vipweek" },
                new AppProduct() { ProductId = "subscription_vipmonth", SKU = "subscription_vipmonth" },
            },
        };
        SignIn();
    }

    /// <summary>
    /// Signs in; the tasks are made either way (a sign-in hands them the server's time) and the
    /// main scene is announced with the outcome.
    /// </summary>
    private static void SignIn()
    {
        GiftClient.Client.Login((GiftClient.LoginAPOutput output) => {
            Debug.Log("GiftClient signed in as user " + Singleton<GiftClient.GiftUserInfoCache>.Instance.CurrentUser.user_id);
            MonoSingleton<TaskEvent.TaskManager>.Instance.InitTasks();
            TaskEvent.TaskEventDispatcher.Login(output.utc_time);
            if (WillIntoMainScene != null)
            {
                WillIntoMainScene(sMainSceneName, true);
            }
        }, (GiftUnityNetwork.NetworkError error) => {
            Debug.Log("GiftClient sign-in failed: " + error);
            MonoSingleton<TaskEvent.TaskManager>.Instance.InitTasks();
            if (WillIntoMainScene != null)
            {
                WillIntoMainScene(sMainSceneName, false);
            }
        });
    }
}

namespace GiftGameSetup
{
    /// <summary>
    /// A store product: its id in the store and the SKU the game buys it by.
    /// </summary>
    public class AppProduct
    {
        public string ProductId;
        public string SKU;
    }

    /// <summary>
    /// The products the store is initialised with, by kind.
    /// </summary>
    public class AppConfig
    {
        public List<AppProduct> ConsumableProducts = new List<AppProduct>();
        public List<AppProduct> NonConsumableProducts = new List<AppProduct>();
        public List<AppProduct> SubscriptionProducts = new List<AppProduct>();
    }
}

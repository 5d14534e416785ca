using UnityEngine;
using ConnectGame;

public class LoadingDate : MonoBehaviour
{
    void Awake()
    {
        GameSetup.WillIntoMainScene += OpenLevel;
        GameSetup.SetUpShared();
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
        //加载关卡进度
        ConnectGameProgressManager.Instance.InitData();
        MonoSingleton<ConnectGameManager>.Instance.loadLeveldata();
    }
    void OnDestroy()
    {
        GameSetup.WillIntoMainScene -= OpenLevel;
    }

    // Once the sign-in has answered (signed in or not), as the loading screen of the main start waits for it.
    void OpenLevel(string mainScene, bool signedIn)
    {
        WindowManagerV2.ShowView("ConnectGamingView",(int)WindowLayerV2.Window);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

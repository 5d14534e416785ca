using UnityEngine;
using ConnectGame;

public class LoadingDate : MonoBehaviour
{
    void Awake()
    {
        GameSetup.SetUpShared();
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
        //加载关卡进度
        ConnectGameProgressManager.Instance.InitData();
        MonoSingleton<ConnectGameManager>.Instance.loadLeveldata();
    }
    void Start()
    {
        WindowManagerV2.ShowView("ConnectGamingView",10);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

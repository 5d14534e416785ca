using UnityEngine;
using ConnectGame;

public class LoadingDate : MonoBehaviour
{
    void Awake()
    {
        //加载关卡进度
        ConnectGameProgressManager.Instance.InitData();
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

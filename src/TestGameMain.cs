using UnityEngine;

public class TestGameMain : MonoBehaviour
{
	void Awake() {
		GameSetup.SetUpShared();
		Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
	}

	void Start() {
		// Opens the game view on layer 10, which is the layer CloseView closes.
		WindowManagerV2.ShowView("PlumberGamingView", 10, true, true, true, 0);
	}
	
	void Update() {
	}
}

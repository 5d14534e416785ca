using UnityEngine;

public class TestGameMain : MonoBehaviour
{
	void Awake() {
		GameSetup.WillIntoMainScene += OpenLevel;
		GameSetup.SetUpShared();
		Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
	}

	void OnDestroy() {
		GameSetup.WillIntoMainScene -= OpenLevel;
	}

	// Once the sign-in has answered (signed in or not), as the loading screen of the main start waits for it.
	void OpenLevel(string mainScene, bool signedIn) {
		// Opens the game view on the window layer, which is the layer CloseView closes.
		WindowManagerV2.ShowView("PlumberGamingView", (int)WindowLayerV2.Window, true, true, true, 0);
	}
	
	void Update() {
	}
}

/*
 * Keeps a VIP button's sprites in step with the purchase manager's VIP flag. Awake applies the
 * current state and subscribes to the purchase-success notification, whose handler applies it
 * again, and OnDestroy unsubscribes. VIP users get the enabled sprites and the flow light gets
 * StopFlowLight(true); everyone else gets the disabled sprites and StopFlowLight(false).
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// VIP 按钮的状态控制脚本
/// 功能：ＶＩＰ购买完成要修改按钮状态
/// </summary> 
public class ButtonStateChangedByPurchase : MonoBehaviour {

    [SerializeField]
    private Button  mVIPButton;
	private FlowLightController mFlowLight;
    // Use this for initialization
    void Awake () { 
        // Fetched before mSetVIPButtonState runs, because both of its branches call StopFlowLight;
        // the FlowLightController must sit on this same GameObject.
        mFlowLight = gameObject.GetComponent<FlowLightController>();
        mSetVIPButtonState();
        NotificationCenter.DefaultCenter.AddObserver(this, "LetMeOut_Purchase_Success");
	}

    void OnDestroy()
    {
        NotificationCenter.DefaultCenter.RemoveObserver(this, "LetMeOut_Purchase_Success");
    }

    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
        
	}

    void LetMeOut_Purchase_Success() {
        mSetVIPButtonState();
    }

    void mSetVIPButtonState() {
        if (MonoSingleton<PurchaseManager>.Instance.Is_Vip) { 
			Sprite vipButton = AssetUtils.GetSprite("common_vip_enable");
			Sprite vipButton_pressed = AssetUtils.GetSprite("common_vip_enable_pressed");
			// A fresh SpriteState leaves the highlighted and disabled sprites unset, so only the
			// pressed sprite is swapped in.
			SpriteState spriteState = new SpriteState ();
			spriteState.pressedSprite = vipButton_pressed;
			mVIPButton.image.sprite = vipButton;
			mVIPButton.spriteState = spriteState;
			mFlowLight.StopFlowLight (true);
        }
        else
		{
			
			Sprite vipButtonDisable = AssetUtils.GetSprite("common_vip_disable");
			Sprite vipButtonDisable_pressed = AssetUtils.GetSprite("common_vip_disable_pressed");
			SpriteState spriteState = new SpriteState ();
			spriteState.pressedSprite = vipButtonDisable_pressed;
            mVIPButton.image.sprite = vipButtonDisable;
			mVIPButton.spriteState = spriteState;
			mFlowLight.StopFlowLight (false);
        }
    }
}

/*
 * Gives a UI element a pressed look: the content shrinks and sinks by offsetY, an optional shadow
 * shrinks, and a dark overlay fades in. On release, all of these return to their start values.
 * Start records the original scale, y and shadow scale, and builds the overlay as a stretched
 * child Image of the content, so Content and Shadow must be set before Start runs. Each pointer
 * event is first passed to a handler on the parent object before the effect runs. isPressing and
 * isPointOutBounds together decide whether pointer up or pointer exit plays the release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;


public class SysaVoPressedScaleEffect : CommonPressedEffect, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{

    [SerializeField]
    private Transform m_Content; // 缩放目标帧的Transform
    [SerializeField]
    private Transform m_Shadow;  // 缩放阴影的Transform
    private Vector3 m_OriginScale;  // 原始Content状态的缩放Vector3
    private Vector3 m_ShadowOriginScale;  // 原始Shadow状态的缩放Vector3
    [SerializeField]
    private float m_PressedScale = 0.96f;   // 按下时的缩放值(仅支持 <= 1)
    [SerializeField]
    private float m_ShadowPressedScale = 0.9f;  // 按下时阴影的缩放值(仅支持 <= 1)

	private UnityEngine.UI.Image m_PressedEffectImage; // 按下后显示的特效图(现在改为遮罩)
	[SerializeField]
    private Color m_PressedColor = new Color(0, 0, 0, 0.1f);      // 按下后遮罩的颜色
	private Color m_OriginColor;   // 初始的遮罩颜色
	[SerializeField]
    private Vector2 m_PressedEffectImageOffsetMax = Vector2.zero;  // 遮罩的OffsetMax
    [SerializeField]
    private Vector2 m_PressedEffectImageOffsetMin = Vector2.zero;  // 遮罩的OffsetMin

	private float m_PressedAniDuration = 0.1f;  // 按下后的时间
    private float m_UnpressedAniDuration = 0.06f;  // 松开后的时间
	public float offsetY = 10f;

	
	private float m_OriginPositionY;  // Content状态的Y轴位置
	private bool isPressing;   // pointerDown与pointerUp的中间状态
	private bool isPointOutBounds;  // 鼠标是否拖出去了



    void Start()
    {
        // The overlay rests fully transparent, and the press tweens it toward m_PressedColor.
        m_OriginColor = Color.clear;
        if (m_Content != null)
        {
            m_OriginScale = m_Content.localScale;
			m_OriginPositionY = m_Content.localPosition.y ; //这里加入了位置初始判断

		}
        if (m_Shadow != null)
        {
            m_ShadowOriginScale = m_Shadow.localScale;
        }
		AddPressedEffectImage();
	}

    // 添加遮罩
	void AddPressedEffectImage()
	{
		if (m_Content == null)
		{
			return;
		}
		GameObject imageGO = new GameObject("PressedEffectGO");
		RectTransform imageRT = imageGO.AddComponent<RectTransform>();
		// Because it is added as the content's last child at Start, the overlay draws over the
		// children that exist at that point.
		imageRT.SetParent(m_Content);
		imageRT.localScale = Vector3.one;
		imageRT.localPosition = Vector3.zero;
		// Anchors at 0 and 1 stretch the overlay over the whole content rect; the offsets below
		// then move its edges in or out.
		imageRT.anchorMin = new Vector2(0,0);
		imageRT.anchorMax = new Vector2(1, 1);
        // 设置遮罩的偏移量
        imageRT.offsetMax = m_PressedEffectImageOffsetMax;
        imageRT.offsetMin = m_PressedEffectImageOffsetMin;

		// 添加Image组件
        UnityEngine.UI.Image image = imageGO.AddComponent<UnityEngine.UI.Image>(); //这里指定了命名空间为UI是因为sprite的Image跟Ugui的image冲突了，但是UI命名控件是默认程序就引用了我的理解
        //把他放到用UGUI的单独的命名空间解决了冲突
        image.sprite = null;
		image.color = m_OriginColor;
		m_PressedEffectImage = image;
	}


    public void OnPointerDown(PointerEventData eventData)
    {
		// The parent's handler is called even when this effect is off, so a parent component still
		// receives the event.
		IPointerDownHandler iPointerDownHandler = transform.parent.GetComponent<IPointerDownHandler>();
		if (iPointerDownHandler != null)
		{
			iPointerDownHandler.OnPointerDown(eventData);
		}
        if (m_Content == null || m_PressedScale == 1)
            return;
        // A new press clears the out-of-bounds flag left by an earlier exit.
        isPointOutBounds = false;
        //按下效果
		PlayPressedAnimation();
        isPressing = true;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
		IPointerUpHandler iPointerUpHandler = transform.parent.GetComponent<IPointerUpHandler>();
		if (iPointerUpHandler != null)
		{
			iPointerUpHandler.OnPointerUp(eventData);
		}
        if (m_Content == null || m_PressedScale == 1)
            return;
        // 只有拖出去了才没有抬起效果
        if (!isPointOutBounds)
        {
            //抬起效果
			PlayUnPressedAnimation();
        }
        // If the pointer left during the press, exit has already played the release, so pointer up
        // only clears the pressing flag.
        isPressing = false;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
		IPointerExitHandler iPointerExitHandler = transform.parent.GetComponent<IPointerExitHandler>();
		if (iPointerExitHandler != null)
		{
			iPointerExitHandler.OnPointerExit(eventData);
		}
        if (m_Content == null || m_PressedScale == 1)
            return;
        // An exit without a press only sets the flag; during a press, it restores everything at
        // once, before the pointer is lifted.
        isPointOutBounds = true;
        if (isPressing)
        {
            PlayUnPressedAnimation();
        }
    }

    // 按下动画 - content缩放 + shadow缩放 + 遮罩出现
	void PlayPressedAnimation()
	{
        m_Content.DOScale(m_PressedScale, m_PressedAniDuration).SetAutoKill();
		// With the defaults, the content tweens to scale 0.96 and to its rest y minus 10 over 0.1
		// s.
		m_Content.DOLocalMoveY(m_OriginPositionY - offsetY, m_PressedAniDuration).SetAutoKill();
        if (m_Shadow != null)
        {
            m_Shadow.DOScale(m_ShadowPressedScale, m_PressedAniDuration).SetAutoKill();
        }
        if (m_PressedEffectImage != null)
        {
			m_PressedEffectImage.DOColor(m_PressedColor, m_PressedAniDuration).SetAutoKill();
		}
        
	}
    // 松开动画
	 void PlayUnPressedAnimation()
    {
        // A quick tap releases before the press tweens end; they are killed so they can't finish last.
        m_Content.DOKill();
        // Release restores the recorded scale, the rest y and the clear overlay over 0.06 s.
        m_Content.DOScale(m_OriginScale, m_UnpressedAniDuration).SetAutoKill();
		m_Content.DOLocalMoveY(m_OriginPositionY, m_UnpressedAniDuration).SetAutoKill();
		if (m_Shadow != null)
        {
			m_Shadow.DOKill();
			m_Shadow.DOScale(m_ShadowOriginScale, m_UnpressedAniDuration).SetAutoKill();
		}
        if (m_PressedEffectImage != null)
        {
            m_PressedEffectImage.DOKill();
            m_PressedEffectImage.DOColor(m_OriginColor, m_UnpressedAniDuration).SetAutoKill();
        }
     }
  

}

/*
 * Moves a target Transform down by a set amount while a UI element is pressed, and back to its
 * recorded rest position when the pointer is released or leaves. The rest position is captured in
 * Start and again whenever Content is assigned. Press and release both tween only local y, over
 * 0.05 s.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class LetMeOutPressedEffect : CommonPressedEffect, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler

{
    [SerializeField]
    private Transform m_Content; // 缩放目标帧的Transform
    public Transform Content
    {
        get { return m_Content; }
        set
        {
            // Assigning Content records the target's current local position as the rest position,
            // so the target should be at rest when it is assigned.
            m_Content = value;
            m_OriginPosition = m_Content.localPosition;
        }
    }
	[SerializeField]
    private float m_PressedOffset;  // 按下时的位移值
	public float PressedOffset
	{
		get { return m_PressedOffset; }
		set { m_PressedOffset = value; }
	}

	private Vector3 m_OriginPosition;  // Content的原始位置

    void Start()
    {

        if (m_Content != null)
        {
			m_OriginPosition = m_Content.localPosition;
		}


	}
   



    public void OnPointerDown(PointerEventData eventData)
    {
        // A missing Content or an offset of zero turns the effect off for every pointer event.
        if (m_Content == null || m_PressedOffset == 0)
            return;
        //按下效果
        PlayPressedAnimation();
	}

    public void OnPointerUp(PointerEventData eventData)
    {
     
        if (m_Content == null || m_PressedOffset == 0)
             return;
        //抬起效果
		PlayUnPressedAnimation();
	}

    public void OnPointerExit(PointerEventData eventData)
    {
      
        if (m_Content == null || m_PressedOffset == 0)
            return;
        //抬起效果
        PlayUnPressedAnimation();
    }

    // 按下动画 - 位置偏移
    void PlayPressedAnimation()
    {
		// Example: with a rest y of 20 and an offset of 8, the content tweens to y 12.
		m_Content.DOLocalMoveY(m_OriginPosition.y - m_PressedOffset, 0.05f).SetAutoKill();

    }
    // 松开动画
    void PlayUnPressedAnimation()
    {
		m_Content.DOLocalMoveY(m_OriginPosition.y, 0.05f).SetAutoKill();
    }


}

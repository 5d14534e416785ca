/*
 * Forwards pointer presses and releases on this Button's object to pressStateChanged as true and
 * false, so listeners can track holding, not just clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LetMeOutButtonStateListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public System.Action<bool> pressStateChanged;

    Button m_Button;

    void Awake()
    {
        m_Button = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Fires only after Awake has found the Button and while a listener is subscribed.
        if (m_Button != null && pressStateChanged != null)
        {
            pressStateChanged.Invoke(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_Button != null && pressStateChanged != null)
        {
            pressStateChanged.Invoke(false);
        }
    }
}

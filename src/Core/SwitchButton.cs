using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An on/off switch on a Button: each click flips it and reports the new state.
/// </summary>
public class SwitchButton : MonoBehaviour
{
    public event SwitchButtonStatusUpdate StatusUpdateEvent;

    private bool m_IsOn;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClickSwitch);
    }

    /// <summary>
    /// Sets the state shown, without reporting it.
    /// </summary>
    public void ConfigSwitcher(bool isOn)
    {
        m_IsOn = isOn;
    }

    private void OnClickSwitch()
    {
        m_IsOn = !m_IsOn;
        if (StatusUpdateEvent != null)
        {
            StatusUpdateEvent(m_IsOn);
        }
    }
}

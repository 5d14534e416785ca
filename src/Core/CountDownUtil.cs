using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Counts down once a second and reports the seconds left, down to 0.
/// </summary>
public class CountDownUtil : MonoBehaviour
{
    public event Action<long> OnCountDown;

    private Coroutine m_CountDown;

    public void StartCountDown(long seconds)
    {
        // Restarting stops the running countdown, so two never report at the same time.
        if (m_CountDown != null)
        {
            StopCoroutine(m_CountDown);
        }
        m_CountDown = StartCoroutine(CountDown(seconds));
    }

    private IEnumerator CountDown(long seconds)
    {
        // Zero or negative seconds report nothing; the first report comes after one second.
        while (seconds > 0)
        {
            yield return new WaitForSeconds(1f);
            seconds--;
            if (OnCountDown != null)
            {
                OnCountDown(seconds);
            }
        }
        m_CountDown = null;
    }
}

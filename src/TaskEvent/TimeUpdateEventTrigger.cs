/*
 * A coroutine timer that, once started, calls TaskEventDispatcher.TimeDidUpdate every given number
 * of seconds until stopped. Storing the enumerator makes a repeated start do nothing and lets stop
 * cancel that same coroutine.
 */
using System.Collections;
using UnityEngine;

namespace TaskEvent
{
    public class TimeUpdateEventTrigger : MonoBehaviour
    {
        private IEnumerator m_EventTimer;

        public void StartTimeUpdate(float seconds)
        {
            if( m_EventTimer == null )
            {
                m_EventTimer = TimeUpdateTrigger(seconds);
                StartCoroutine(m_EventTimer);
            }
        }
        
        public void StopTimeUpdate()
        {
            if( m_EventTimer != null )
            {
                StopCoroutine(m_EventTimer);
                m_EventTimer = null;
            }
        }
        
        private IEnumerator TimeUpdateTrigger(float seconds)
        {
            while (true)
            {
                // WaitForSeconds runs on scaled time, so a time scale of zero pauses the updates.
                yield return new WaitForSeconds(seconds);
                TimeUpdateCallback();
            }
        }

        private void TimeUpdateCallback()
        {
            TaskEventDispatcher.TimeDidUpdate();
        }
    }
}

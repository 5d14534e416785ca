using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action after a delay in game seconds.
/// </summary>
public class DelayInvokeUtils : MonoSingleton<DelayInvokeUtils>
{
    public void DelayInvoke(Action action, float seconds)
    {
        StartCoroutine(InvokeAfter(action, seconds));
    }

    private IEnumerator InvokeAfter(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}

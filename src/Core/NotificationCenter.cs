using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Posts a notification by calling, on each observer of it, the parameterless method named as the
/// notification (any access). Destroyed observers are skipped.
/// </summary>
public class NotificationCenter
{
    private static NotificationCenter s_DefaultCenter;

    private Dictionary<string, List<Component>> m_Observers = new Dictionary<string, List<Component>>();

    public static NotificationCenter DefaultCenter
    {
        get
        {
            if (s_DefaultCenter == null)
            {
                s_DefaultCenter = new NotificationCenter();
            }
            return s_DefaultCenter;
        }
    }

    public void AddObserver(Component observer, string name)
    {
        List<Component> observers;
        if (!m_Observers.TryGetValue(name, out observers))
        {
            observers = new List<Component>();
            m_Observers.Add(name, observers);
        }
        // An observer is kept once per name; adding it again does nothing.
        if (!observers.Contains(observer))
        {
            observers.Add(observer);
        }
    }

    public void RemoveObserver(Component observer, string name)
    {
        List<Component> observers;
        if (m_Observers.TryGetValue(name, out observers))
        {
            observers.Remove(observer);
        }
    }

    public void PostNotification(Component sender, string name)
    {
        List<Component> observers;
        if (!m_Observers.TryGetValue(name, out observers))
        {
            return;
        }
        // A copy is walked, so an observer may remove itself while the post runs.
        foreach (Component observer in observers.ToArray())
        {
            // Unity's == makes a destroyed Component equal null; it is skipped but stays listed
            // until removed.
            if (observer == null)
            {
                continue;
            }
            // Only a parameterless instance method named exactly as the notification matches; the
            // sender is never passed on.
            MethodInfo method = observer.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (method == null)
            {
                Debug.LogWarning("NotificationCenter: " + observer.GetType().Name + " has no method " + name);
                continue;
            }
            // An exception in the method comes out wrapped in a TargetInvocationException and
            // stops the remaining observers.
            method.Invoke(observer, null);
        }
    }
}

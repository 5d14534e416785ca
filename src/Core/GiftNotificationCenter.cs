using System.Collections.Generic;

/// <summary>
/// Named notifications with handlers, one handler per observer and name.
/// </summary>
public class GiftNotificationCenter : Singleton<GiftNotificationCenter>
{
    private Dictionary<string, Dictionary<object, GiftReceiveNotificationHandler>> m_Handlers = new Dictionary<string, Dictionary<object, GiftReceiveNotificationHandler>>();

    public void AddNotification(object observer, string notificationName, GiftReceiveNotificationHandler handler)
    {
        Dictionary<object, GiftReceiveNotificationHandler> handlers;
        if (!m_Handlers.TryGetValue(notificationName, out handlers))
        {
            handlers = new Dictionary<object, GiftReceiveNotificationHandler>();
            m_Handlers.Add(notificationName, handlers);
        }
        // Adding again for the same observer and name replaces its handler rather than adding a
        // second.
        handlers[observer] = handler;
    }

    public void RemoveNotification(object observer, string notificationName)
    {
        Dictionary<object, GiftReceiveNotificationHandler> handlers;
        if (m_Handlers.TryGetValue(notificationName, out handlers))
        {
            // An unknown name or observer is ignored; a name whose handlers are all removed keeps
            // its empty entry.
            handlers.Remove(observer);
        }
    }

    public void PostNotification(string notificationName, Dictionary<string, object> parameter)
    {
        Dictionary<object, GiftReceiveNotificationHandler> handlers;
        if (!m_Handlers.TryGetValue(notificationName, out handlers))
        {
            return;
        }
        // A copy of the handlers is walked, so a handler may add or remove observers while the
        // post runs.
        foreach (GiftReceiveNotificationHandler handler in new List<GiftReceiveNotificationHandler>(handlers.Values))
        {
            handler(notificationName, parameter);
        }
    }
}

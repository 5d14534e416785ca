/*
 * Callback for a named gift notification, with an optional dictionary of parameters that defaults
 * to null.
 */
using System.Collections.Generic;

public delegate void GiftReceiveNotificationHandler(string notificationName, Dictionary<string, object> parameter = null);

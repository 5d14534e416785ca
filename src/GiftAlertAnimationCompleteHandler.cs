/// <summary>
/// Callback for a finished gift alert animation; the flag reports whether it completed.
/// </summary>
public delegate void GiftAlertAnimationCompleteHandler(bool finished);

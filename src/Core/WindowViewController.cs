using UnityEngine;

/// <summary>
/// Base of the screens that want to hear from WindowManagerV2 when they are covered, uncovered or
/// closed. Views without it are opened and closed the same way.
/// </summary>
public class WindowViewController : MonoBehaviour
{
    /// <summary>
    /// False marks the view as see-through, so what lies under it stays visible.
    /// </summary>
    public virtual bool IsOpaque()
    {
        return true;
    }

    /// <summary>
    /// Called just before the view is closed and destroyed.
    /// </summary>
    public virtual void ViewWillClose()
    {
    }

    /// <summary>
    /// Called when the view is on top again; previousView is the view that was on top.
    /// </summary>
    public virtual void ViewDidAppear(WindowViewInfo previousView)
    {
    }

    /// <summary>
    /// Called when topView is opened over this view.
    /// </summary>
    public virtual void ViewDidDisappear(WindowViewInfo topView)
    {
    }

    /// <summary>
    /// Called when closedView, the view above this one, has closed.
    /// </summary>
    public virtual void ViewIsUncovered(WindowViewInfo closedView)
    {
    }
}

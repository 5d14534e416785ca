using UnityEngine;

/// <summary>
/// A view open in WindowManagerV2: its name and its instance.
/// </summary>
public class WindowViewInfo
{
    public string Name { get; private set; }
    public GameObject View { get; private set; }
    internal WindowViewController Controller { get; private set; }

    public WindowViewInfo(string name, GameObject view)
    {
        Name = name;
        View = view;
        Controller = view == null ? null : view.GetComponent<WindowViewController>();
    }
}

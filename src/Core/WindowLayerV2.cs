/// <summary>
/// Layers of WindowManagerV2; a lower number lies nearer the viewer.
/// </summary>
public enum WindowLayerV2
{
    Popup = -1,
    Window = 10,
}

/// <summary>
/// Window id of another version, used only by TestPassView; it stands for its layer.
/// </summary>
public static class WindowID_V2
{
    public const int TestPassLevel = (int)WindowLayerV2.Window;
}

/// <summary>
/// Window id of another version, used only by SCGameSuccessView; it stands for its layer.
/// </summary>
public static class WindowForm
{
    public const int SlideCarMenuSuccessView = (int)WindowLayerV2.Window;
}

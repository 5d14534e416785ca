/// <summary>
/// Callback that reports a switch button's new on/off state.
/// </summary>
public delegate void SwitchButtonStatusUpdate(bool isOn);

/// <summary>
/// Parameterless callback raised once a user channel is confirmed.
/// </summary>
public delegate void UserChannelDidConfirmed();

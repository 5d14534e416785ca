/// <summary>
/// Parameterless callback raised when the guide mask area is clicked.
/// </summary>
public delegate void DALTALINGuideMaskAreaDidClick();

/// <summary>
/// Names used in analytics and atlas look-ups, through ToString().
/// </summary>
public static class GameConstants
{
    public enum Game
    {
        slide_car,
        sysavo,
    }

    public enum DailyChallengeGame
    {
        daily_slide_car,
    }

    public enum UI
    {
        SysaVoUI,
    }
}

/// <summary>
/// View names, through ToString().
/// </summary>
public static class Config
{
    public enum ViewName
    {
        SlideCarGameClearanceView,
        SlideCarGamingView,
    }
}

/*
 * Holds the notification names used to ask for navigation back to the home, chapter selection or
 * game selection views.
 */
using UnityEngine;

/// <summary>
/// 页面跳转通知的名称
/// </summary>
public class GameSelectionNotificationConst
{
    public static string BackToHome = "GameSelectioBackToHome";
    public static string BackToChapterSelection = "GameSelectioBackToChapterSelection";
    public static string BackToGameSelection = "GameSelectioBackToGameSelection";
}

using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start (GameSetup, the loading screen, the home screen) and the window manager's rules.
/// </summary>
public class StartTests
{
    private static bool HomeIsOpen()
    {
        WindowViewInfo top = WindowManagerV2.GetTopView();
        return top != null && top.Name == "SliderCarHomeView";
    }

    private static Text HomeLevelText()
    {
        return GameObject.Find("SliderCarHomeView").transform.Find("CurLevel").GetComponent<Text>();
    }

    private static bool HomeShowsLevel()
    {
        // Home can be on top before its level text is filled in, so the wait also requires the
        // text.
        return HomeIsOpen() && HomeLevelText().text != "";
    }

    /// <summary>
    /// Starts the game as the host does and runs until the home screen shows its level.
    /// </summary>
    private static void StartToHome()
    {
        new GameObject("GameSetup").AddComponent<GameSetup>();
        Assert.True(Player.RunUntil(HomeShowsLevel, 2000));
    }

    [Fact]
    public void GameSetupRunsTheLoadingScreenIntoTheHomeScreenAtLevelOne()
    {
        TestWorld.Fresh();
        new GameObject("GameSetup").AddComponent<GameSetup>();
        // Right after AddComponent, before any frame, the loading view is already on top.
        Assert.Equal("SliderCarLoadingView", WindowManagerV2.GetTopView().Name);

        Assert.True(Player.RunUntil(HomeShowsLevel, 2000));

        Assert.Equal("Lv. 1", HomeLevelText().text);
        // The loading view is closed, not just covered, and home sits at the bottom of the stack.
        Assert.True(WindowManagerV2.GetViewIndex("SliderCarLoadingView") < 0);
        Assert.Equal(0, WindowManagerV2.GetViewIndex("SliderCarHomeView"));
        Assert.Equal(InstanceHolder.CoinManager.Coins.ToString(),
            GameObject.Find("SliderCarHomeView").GetComponentInChildren<CoinIconView>().transform.Find("CoinText").GetComponent<Text>().text);
        Assert.False(MonoSingleton<PurchaseManager>.Instance.Is_Vip);
    }

    [Fact]
    public void CloseViewWithoutLayerClosesThePopupBeforeTheWindowUnderIt()
    {
        TestWorld.Fresh();
        StartToHome();
        // The spinner goes on the popup layer, and the settings view opens after it.
        LetMeOutLoadingAlert.ShowLoading();
        WindowManagerV2.ShowView("SliderCarSettingView");
        Player.Frames(2);

        LetMeOutLoadingAlert.DismissLoading();
        Player.Frames(1);

        Assert.Null(GameObject.Find("LetMeOutLoadingAlert"));
        // Dismissing the spinner closes only the popup, so the settings view stays on top.
        Assert.Null(WindowManagerV2.GetTopView((int)WindowLayerV2.Popup).View);
        Assert.Equal("SliderCarSettingView", WindowManagerV2.GetTopView().Name);
        Assert.True(WindowManagerV2.GetViewIndex("SlideCarSelectGameView") < 0);
    }

    [Fact]
    public void CloseToViewClosesTheViewsAboveAndTheUncoveredHomeRefreshes()
    {
        TestWorld.Fresh();
        StartToHome();
        WindowManagerV2.ShowView("SliderCarSettingView");
        // Two settings views are opened, and CloseToView must close both.
        WindowManagerV2.ShowView("SliderCarSettingView");
        Player.Frames(2);
        // This stale text shows that home refreshes when it is uncovered.
        HomeLevelText().text = "stale";

        WindowManagerV2.CloseToView("SliderCarHomeView", 10);
        Player.Frames(1);

        Assert.Equal("SliderCarHomeView", WindowManagerV2.GetTopView().Name);
        Assert.Null(GameObject.Find("SliderCarSettingView"));
        Assert.Equal("Lv. 1", HomeLevelText().text);

        // A name that is not in the stack changes nothing.
        WindowManagerV2.CloseToView("SysaVoHomeView", 10);
        Assert.Equal("SliderCarHomeView", WindowManagerV2.GetTopView().Name);
    }

    /// <summary>
    /// A view that notes the calls the manager makes on it.
    /// </summary>
    public class ProbeView : WindowViewController
    {
        public string Calls = "";

        public override void ViewWillClose() { Calls += "close;"; }
        public override void ViewDidAppear(WindowViewInfo previousView) { Calls += "appear:" + previousView.Name + ";"; }
        public override void ViewDidDisappear(WindowViewInfo topView) { Calls += "covered:" + topView.Name + ";"; }
        public override void ViewIsUncovered(WindowViewInfo closedView) { Calls += "uncovered:" + closedView.Name + ";"; }
    }

    [Fact]
    public void CoveredViewHearsWhoCoveredItAndWhoClosedAboveIt()
    {
        TestWorld.Fresh();
        string views = Path.Combine(Player.DataPath, "Resources", "Prefabs", "Views");
        Directory.CreateDirectory(views);
        foreach (string name in new[] { "ProbeA", "ProbeB" })
        {
            File.WriteAllText(Path.Combine(views, name + ".prefab.json"),
                "{\"components\": [{\"type\": \"StartTests+ProbeView\"}]}");
        }
        Player.ResourcesPath = Path.Combine(Player.DataPath, "Resources");

        ProbeView a = WindowManagerV2.ShowView("ProbeA").GetComponent<ProbeView>();
        ProbeView b = WindowManagerV2.ShowView("ProbeB", 10).GetComponent<ProbeView>();
        // The covered call arrives at once, with no frame run.
        Assert.Equal("covered:ProbeB;", a.Calls);

        WindowManagerV2.CloseView(10);
        Player.Frames(1);

        Assert.Equal("close;", b.Calls);
        // After a frame, the closed view is destroyed and compares equal to null.
        Assert.True(b == null);
        // The view below hears "uncovered" before "appear", and both name the view that closed.
        Assert.Equal("covered:ProbeB;uncovered:ProbeB;appear:ProbeB;", a.Calls);
        Assert.Equal(0, WindowManagerV2.GetViewIndex("ProbeA"));
        Assert.True(WindowManagerV2.GetViewIndex("ProbeB") < 0);
    }
}

/*
 * Drives the daily-challenge window, where each of three puzzle games has a row showing progress
 * out of 3 as a label, three bar segments, a box sprite and a completed marker. Start subscribes
 * to DailyChallengesManager's ChallengePassedAction, wires the buttons, loads the box and
 * completed sprites, and then draws each row from the manager's stored progress. OnDestroy removes
 * the subscription. Clicking a row opens that game's gaming view flagged as a daily puzzle and
 * installs a pass callback that redraws the row. When a challenge is passed, DailyChallengePassed
 * reuses the same click handlers to open the next unfinished game, or closes the window once all
 * three are done.
 */
using UnityEngine;
using UnityEngine.UI;
using SlideCarGame;
using TileMatch;
using PlumberGame;
using Spine.Unity;
using ConnectGame;

public class DailyChallengesView : WindowViewController
{
    /// <summary>
    /// Each game has a launch button, a play-button object that is hidden on completion, a progress
    /// label, three bar segments, a box image and a completed marker. The rows are parallel, and
    /// each is redrawn only by its own Update*Button method.
    /// </summary>
    [SerializeField] Button slidercarbtn;
    [SerializeField] Button plumberbtn;
    [SerializeField] Button linelinkbtn;
    [SerializeField] GameObject slidercarPlayBtn;
    [SerializeField] GameObject plumberPlayBtn;
    [SerializeField] GameObject linelinkPlayBtn;
    [SerializeField] Button closebtn;

    [SerializeField] Text slidercarProgresstext;
    [SerializeField] Image slidercarFirstBar;
    [SerializeField] Image slidercarMiddleBar;
    [SerializeField] Image slidercarEndBar;
    [SerializeField] Image slideCarBoxImage;

    [SerializeField] Text plumberProgresstext;
    [SerializeField] Image plumberFirstBar;
    [SerializeField] Image plumberMiddleBar;
    [SerializeField] Image plumberEndBar;
    [SerializeField] Image plumberBoxImage;

    [SerializeField] Text linelinkProgresstext;
    [SerializeField] Image linelinkFirstBar;
    [SerializeField] Image linelinkMiddleBar;
    [SerializeField] Image linelinkEndBar;
    [SerializeField] Image lineLinkBoxImage;
    [SerializeField] Image slidercarCompletedImg;
    [SerializeField] Image plumberCompletedImg;
    [SerializeField] Image linelinkCompletedImg;

    /// <summary>
    /// Hex colour strings that ColorUtil.HexToColor parses on every row update. The empty colour is
    /// used for unfilled segments and the fill colour for reached ones.
    /// </summary>
    private string ProgressBarEmptyColor = "#82A6C5";
    private string ProgressBarFillColor = "#FF9200";
    private string ProgressBarLightUpColor = "#FFB500";

    [SerializeField] Image bg;
    [SerializeField] RectTransform contentContainer;

    /// <summary>
    /// These are loaded from sprite atlases in Start and stay null until then, so the row updates
    /// must run after the loads.
    /// </summary>
    private Sprite completed;
    private Sprite completedPress;
    private Sprite closedBoxSprite;
    private Sprite openBoxSprite;

    /// <summary>
    /// Reports to the window framework that this view is not opaque.
    /// </summary>
    public override bool IsOpaque()
    {
        return false;
    }

    void Start()
    {
        // Subscribed here and removed in OnDestroy. Without the removal, the manager's event would
        // keep a reference to this view after it is destroyed.
        DailyChallengesManager.Instance.ChallengePassedAction += DailyChallengePassed;
        // The background and the buttons' parent object are animated in here, and onClickClose
        // animates the same pair out.
        AlertEffectPlayer.PlayAppearAnimation(bg, plumberbtn.transform.parent.gameObject);
        slidercarbtn.onClick.AddListener(onClickSliderCarBtn);
        plumberbtn.onClick.AddListener(onClickPlumberBtn);
        linelinkbtn.onClick.AddListener(onClickLineLinkBtn);
        closebtn.onClick.AddListener(onClickClose);
        completed = UGUIAtlasSpriteLoader.Instance.Load("dailypuzzle_completed", "DailyPuzzle");
        completedPress = UGUIAtlasSpriteLoader.Instance.Load("dailypuzzle_completedPressed", "DailyPuzzle");
        closedBoxSprite = UGUIAtlasSpriteLoader.Instance.Load("daily_challenge_closed_box", "SysaVoUI");
        openBoxSprite = UGUIAtlasSpriteLoader.Instance.Load("daily_challenge_open_box", "SysaVoUI");
        // Rows are drawn only after the box sprites above have loaded, because each update assigns
        // one of them.
        UpdateLineLinkButton(DailyChallengesManager.Instance.LineLinkProgress);
        UpdateSliderCarButton(DailyChallengesManager.Instance.SliderCarProgress);
        UpdatePlumberButton(DailyChallengesManager.Instance.plumbergameProgress);
    }

    void OnDestroy()
    {
        DailyChallengesManager.Instance.ChallengePassedAction -= DailyChallengePassed;
    }

    /// <summary>
    /// After a daily puzzle is passed, the next unfinished game opens in the fixed order plumber,
    /// slider car, line link, whatever game type was passed in. Once all three reach 3, the window
    /// closes back to SliderCarHomeView.
    /// </summary>
    private void DailyChallengePassed(UserCoinManager.GameTypeForCoin gameType)
    {
        // Each branch calls the same handler a button click uses, so that handler's >= 3 guard and
        // launch steps apply unchanged.
        if (DailyChallengesManager.Instance.plumbergameProgress < 3)
        {
            onClickPlumberBtn();
        }
        else if (DailyChallengesManager.Instance.SliderCarProgress < 3)
        {
            onClickSliderCarBtn();
        }
        else if (DailyChallengesManager.Instance.LineLinkProgress < 3)
        {
            onClickLineLinkBtn();
        }
        else
        {
            WindowManagerV2.CloseToView("SliderCarHomeView");
        }
    }

    /// <summary>
    /// Ignores the click once three puzzles are done. Otherwise it builds a GameSelectionInfo from
    /// the manager's current slider-car config and stores it, with the daily flag, on
    /// SCGamingManager before showing the gaming view. It then logs a level start with a one-based
    /// global index and the current coin count.
    /// </summary>
    public void onClickSliderCarBtn()
    {
        if (DailyChallengesManager.Instance.SliderCarProgress >= 3)
        {
            return;
        }
        var curlevelconfig = DailyChallengesManager.Instance.CurSliderCar;
        var level = new GameSelectionInfo { Chapter = curlevelconfig.chapter, Stage = curlevelconfig.stage, Game = curlevelconfig.game };
        SCGamingManager.Instance.currentGameInfo = level;
        SCGamingManager.Instance.isDailyPuzzle = true;
        var gameView = WindowManagerV2.ShowView("SlideCarGamingView", realTime: true).GetComponent<SCGamingView>();
        gameView.gameObject.SetActive(true);
        // The pass callback redraws this row with the stored progress plus one. For example,
        // stored progress 1 renders as 2/3 with two segments filled. The callback is assigned, not
        // added, so it replaces any earlier one.
        SCGamingManager.Instance.DailyPuzzlePassedAction = () =>
        {
            UpdateSliderCarButton(DailyChallengesManager.Instance.SliderCarProgress + 1);
        };
        var curindex = SlideCarGameProgressManager.Instance.GameGlobalIndex(curlevelconfig.chapter, curlevelconfig.stage, curlevelconfig.game) + 1;
        CarPuzzlesBehaviorEventsHelper.LogStartLevelGame("slider_car", "daily_puzzle_page", curindex, "daily_puzzle", InstanceHolder.CoinManager.Coins);
    }

    /// <summary>
    /// Unlike the slider-car flow, the daily flag is set on the view itself, and the level is
    /// handed over through LoadGameView after that flag is set.
    /// </summary>
    public void onClickPlumberBtn()
    {
        if (DailyChallengesManager.Instance.plumbergameProgress >= 3)
        {
            return;
        }
        var curlevelconfig = DailyChallengesManager.Instance.CurPlumber;
        PlumberGame.PlumberGamelevel level = new PlumberGame.PlumberGamelevel(curlevelconfig.chapter, curlevelconfig.stage, curlevelconfig.game);
        PlumberGame.PlumberGameView gameView = WindowManagerV2.ShowView("PlumberGamingView", realTime: true).GetComponent<PlumberGame.PlumberGameView>();
        gameView.gameObject.SetActive(true);
        gameView.isDailyChallenge = true;
        gameView.LoadGameView(level);
        gameView.DailyPuzzlePassed = () =>
        {
            UpdatePlumberButton(DailyChallengesManager.Instance.plumbergameProgress + 1);
        };
        // The index lookup passes chapter 0 together with the config's stage and game. Adding 1
        // makes the index one-based for the log.
        int curindex = PlumberGameProgressManager.Instance.GameGlobalIndex(0, curlevelconfig.stage, curlevelconfig.game) + 1;
        CarPuzzlesBehaviorEventsHelper.LogStartLevelGame("plumber_pipe", "daily_puzzle_page", curindex, "daily_puzzle", InstanceHolder.CoinManager.Coins);
        Singleton<EventLogger>.Instance.LogEvent("click_daily_puzzle_plumber");
        Singleton<EventLogger>.Instance.LogEvent("enter_daily_puzzle_plumber");
    }

    /// <summary>
    /// Follows the plumber flow, using the connect game's level type, view and progress manager.
    /// </summary>
    public void onClickLineLinkBtn()
    {
        if (DailyChallengesManager.Instance.LineLinkProgress >= 3)
        {
            return;
        }
        var curlevelconfig = DailyChallengesManager.Instance.CurLineLink;
        var level = new ConnectGame.ConnectGameLevel(curlevelconfig.chapter, curlevelconfig.stage, curlevelconfig.game);
        ConnectGame.ConnectGamingView gameView = WindowManagerV2.ShowView("ConnectGamingView", realTime: true).GetComponent<ConnectGame.ConnectGamingView>();
        gameView.gameObject.SetActive(true);
        gameView.isDailyChallenge = true;
        gameView.LoadGameView(level);
        gameView.DailyPuzzlePassed = () =>
        {
            UpdateLineLinkButton(DailyChallengesManager.Instance.LineLinkProgress + 1);
        };
        var curindex = ConnectGameProgressManager.Instance.GameGlobalIndex(curlevelconfig.chapter, curlevelconfig.stage, curlevelconfig.game) + 1;
        CarPuzzlesBehaviorEventsHelper.LogStartLevelGame("fill_one", "daily_puzzle_page", curindex, "daily_puzzle", InstanceHolder.CoinManager.Coins);
        Singleton<EventLogger>.Instance.LogEvent("click_daily_puzzle_fill");
        Singleton<EventLogger>.Instance.LogEvent("enter_daily_puzzle_fill");
    }

    /// <summary>
    /// Resets all three segments to the empty colour, then fills the first n. A value of 0 or less
    /// fills none, 1 fills the first, 2 fills the first two, and 3 or more fills all three. For
    /// example, 2 gives the label 2/3 with the end segment left empty.
    /// </summary>
    private void UpdateSliderCarButton(int curprogress)
    {
        slidercarProgresstext.text = curprogress + "/3";
        slidercarFirstBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        slidercarMiddleBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        slidercarEndBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        if (curprogress < 1)
        {
        }
        else if (curprogress < 2)
        {
            slidercarFirstBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        }
        else if (curprogress < 3)
        {
            slidercarFirstBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
            slidercarMiddleBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        }
        else
        {
            slidercarFirstBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
            slidercarMiddleBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
            slidercarEndBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        }
        // Only exactly 3 opens the box, shows the completed marker and hides the play button. A
        // value above 3 fills every segment but leaves the box closed. The marker and the play
        // button are not touched for any other value.
        if(curprogress == 3)
        {
            slideCarBoxImage.sprite = openBoxSprite;
            slidercarCompletedImg.gameObject.SetActive(true);
            slidercarPlayBtn.gameObject.SetActive(false);
        }
        else
        {
            slideCarBoxImage.sprite = closedBoxSprite;
        }
    }

    /// <summary>
    /// Same bar, label, box and marker rules as UpdateSliderCarButton, applied to the plumber row.
    /// </summary>
    private void UpdatePlumberButton(int curprogress)
    {
        plumberProgresstext.text = curprogress + "/3";
        plumberFirstBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        plumberMiddleBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        plumberEndBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        if (curprogress < 1)
        {
        }
        else if (curprogress < 2)
        {
            plumberFirstBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        }
        else if (curprogress < 3)
        {
            plumberFirstBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
            plumberMiddleBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        }
        else
        {
            plumberFirstBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
            plumberMiddleBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
            plumberEndBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        }
        if (curprogress == 3)
        {
            plumberBoxImage.sprite = openBoxSprite;
            plumberCompletedImg.gameObject.SetActive(true);
            plumberPlayBtn.gameObject.SetActive(false);
        }
        else
        {
            plumberBoxImage.sprite = closedBoxSprite;
        }
    }

    /// <summary>
    /// Same bar, label, box and marker rules as UpdateSliderCarButton, applied to the line-link
    /// row.
    /// </summary>
    private void UpdateLineLinkButton(int curprogress)
    {
        linelinkProgresstext.text = curprogress + "/3";
        linelinkFirstBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        linelinkMiddleBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        linelinkEndBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        if (curprogress < 1)
        {
        }
        else if (curprogress < 2)
        {
            linelinkFirstBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        }
        else if (curprogress < 3)
        {
            linelinkFirstBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
            linelinkMiddleBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        }
        else
        {
            linelinkFirstBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
            linelinkMiddleBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
            linelinkEndBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        }
        if (curprogress == 3)
        {
            lineLinkBoxImage.sprite = openBoxSprite;
            linelinkCompletedImg.gameObject.SetActive(true);
            linelinkPlayBtn.gameObject.SetActive(false);
        }
        else
        {
            lineLinkBoxImage.sprite = closedBoxSprite;
        }
    }

    /// <summary>
    /// The view is closed and the return home is logged only in the disappear animation's
    /// completion callback, so the window stays up while it animates out.
    /// </summary>
    public void onClickClose()
    {
        AlertEffectPlayer.PlayDisappearAnimation(bg, plumberbtn.transform.parent.gameObject, () =>
        {
            WindowManagerV2.CloseView();
            CarPuzzlesBehaviorEventsHelper.LogBackToHome("daily_puzzle_page", "unknown", "unknown");
            return;
        });
    }
}

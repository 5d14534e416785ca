/*
 * One stage tile in the stage selection list. RenderStageItem needs GameSelection already set. It
 * draws the name, a locked or unlocked background and pressed sprite, and either a status icon or
 * a "current/total" progress label, chosen by the state argument. It also sets the free-trial
 * badge and an optional shadow. The locked look comes from the controller's StageState rather than
 * the state argument, so the two can differ. Tapping opens the game selection view for unlocked
 * stages and the lock popup for future_play stages. A successful video unlock plays a
 * squash-and-stretch animation and redraws the tile as playing at 0 progress.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LetMeOutStageSelectionItem : MonoBehaviour
{
    [SerializeField] string GameSelectionViewName = "LetMeOutSelectGameView";
    [SerializeField] string m_StageLockedPopupViewName = "LetMeOutStageLockPopupView";

    [SerializeField] private Button actionButton;
    [SerializeField] private LetMeOutButtonStateListener buttonStateListener;
    [SerializeField] private Image stagebackground;
    [SerializeField] private Image stagebackgroundShadow;
    [SerializeField] private Text stageName;
    [SerializeField] private Image statusIcon;

    [SerializeField] private Text progressLabel;
    [SerializeField] private Image freeTrialIcon;
    [SerializeField] private Sprite freeTrialNormalSprite;
    [SerializeField] private Sprite freeTrialPressedSprite;
    [SerializeField] private RectTransform m_ContentContainer;

    private SpriteState spriteState;
    [SerializeField] private Image progressBg;
    [SerializeField] private Image progressIcon;
    [SerializeField] private CenterImageAndTextCombination progressElementsLayout;
    private int chapter;
    private int stage;

    private GameSelectionItemAnimation m_ItemAnimation;
    public GameSelectionController GameSelection;
    private string altasName;

    /// <summary>
    /// The press listener is optional; when present, it swaps the free-trial icon between its
    /// normal and pressed sprites.
    /// </summary>
    private void Awake()
    {
        m_ItemAnimation = GetComponent<GameSelectionItemAnimation>();
        actionButton.onClick.AddListener(onStageSelected);
        if (buttonStateListener != null)
        {
            buttonStateListener.pressStateChanged = onPressStateChanged;
        }
    }

    void onPressStateChanged(bool isPressed)
    {
        if (freeTrialIcon != null)
        {
            freeTrialIcon.sprite = isPressed ? freeTrialPressedSprite : freeTrialNormalSprite;
        }
    }

    /// <summary>
    /// stageTotalGame defaults to 240 when the caller omits it. A state outside the three handled
    /// cases leaves widget visibility as it was.
    /// </summary>
    public virtual void RenderStageItem(int chapter, int stageIndex, GameCompleteState state, int currentProgess, int stageTotalGame = 240)
    {
        this.chapter = chapter;
        stage = stageIndex;
        stageName.text = "STAGE " + (stageIndex + 1);
        stagebackground.sprite = getStageBackground(stageIndex);
        setStagePressedBackground(stageIndex);
        switch (state)
        {
            case GameCompleteState.future_play:
                progressBg.gameObject.SetActive(false);
                progressLabel.gameObject.SetActive(false);
                progressIcon.gameObject.SetActive(false);
                statusIcon.transform.gameObject.SetActive(true);
                this.statusIcon.sprite = this.GameSelection.ConfigObject().StageItemStateFuturePlayIcon;
                break;
            case GameCompleteState.played:
                progressBg.gameObject.SetActive(false);
                progressLabel.gameObject.SetActive(false);
                progressIcon.gameObject.SetActive(false);
                statusIcon.transform.gameObject.SetActive(true);
                this.statusIcon.sprite = this.GameSelection.ConfigObject().StageItemStatePlayedIcon;
                break;
            case GameCompleteState.playing:
                progressBg.gameObject.SetActive(true);
                progressLabel.gameObject.SetActive(true);
                progressIcon.gameObject.SetActive(true);
                statusIcon.transform.gameObject.SetActive(false);
                // With 12 of 40 games done, the label reads "12/40".
                progressLabel.text = string.Format("{0}/{1}", currentProgess, stageTotalGame);
                progressIcon.sprite = getStageProgressIcon();
                break;

        }
        if (freeTrialIcon != null)
        {
            // The badge appears only on stages the controller marks as free-trial stages.
            freeTrialIcon.gameObject.SetActive(GameSelection.IsFreeTrialStage(chapter, stage));
        }

        // Tiles without a shadow image stop here; a null shadow sprite disables the image instead
        // of showing an empty one.
        if(stagebackgroundShadow == null) {
            return;
        }
        Sprite shadow = getStageBackgroundShadow(stageIndex);
        if(shadow != null) {
            stagebackgroundShadow.enabled = true;
            stagebackgroundShadow.sprite = shadow;
        } else {
            stagebackgroundShadow.enabled = false;
        }
    }
    /// <summary>
    /// The stage counts as unlocked for any controller state other than future_play; that choice
    /// picks which pressed sprite set the button gets.
    /// </summary>
    void setStagePressedBackground(int stageIndex)
    {
        if (this.GameSelection.StageState(this.chapter, this.stage) != GameCompleteState.future_play)
        {
            spriteState.pressedSprite = this.GameSelection.ConfigObject().StageSelectionItemUnLockBttonPressedSprite(stageIndex);
        }
        else
        {
            spriteState.pressedSprite = this.GameSelection.ConfigObject().StageSelectionItemLockBttonPressedSprite(stageIndex);
        }
        actionButton.spriteState = spriteState;
    }

    Sprite getStageProgressIcon()
    {
        return this.GameSelection.ConfigObject().StageSelectionItemStageProgressIcon;
    }

    Sprite getStageBackground(int stageIndex)
    {
        if (this.GameSelection.StageState(this.chapter, this.stage) != GameCompleteState.future_play)
        {
            return this.GameSelection.ConfigObject().StageSelectionItemBttonUnLockSprite(stageIndex);

        }
        else
        {
            return this.GameSelection.ConfigObject().StageSelectionItemBttonLockSprite(stageIndex);

        }
    }

    Sprite getStageBackgroundShadow(int stageIndex)
    {
        if (this.GameSelection.StageState(this.chapter, this.stage) != GameCompleteState.future_play)
        {
            return this.GameSelection.ConfigObject().StageSelectionItemBttonUnLockShadowSprite(stageIndex);

        }
        return this.GameSelection.ConfigObject().StageSelectionItemBttonLockShadowSprite(stageIndex);

    }

    public void onStageSelected()
    {
        InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        if (this.GameSelection.StageState(this.chapter, this.stage) != GameCompleteState.future_play)
        {
            // The controller and source tag are set before FillGames because FillGames reads
            // GameSelection.
            var gameview = WindowManagerV2.ShowView(GameSelectionViewName, (int)WindowLayerV2.Window, true, true);
            gameview.SetActive(true);
            var selectGameView = gameview.GetComponent<LetMeOutGameSelectionView>();
            selectGameView.GameSelection = GameSelection;
            selectGameView.from = "click_stage_in_stage_page";
            selectGameView.FillGames(chapter, stage);
            CarPuzzlesBehaviorEventsHelper.LogClickUnlockedStage(this.GameSelection.GameName(), this.GameSelection.ChapterName(chapter), this.stage);
        }
        else
        {
            // The popup receives the chapter, stage and controller that its Start relies on.
            var stageUnlocPopup = WindowManagerV2.ShowView(m_StageLockedPopupViewName, (int)WindowLayerV2.Window, false, true);
            var stageUnlock = stageUnlocPopup.GetComponent<LetMeOutStageLockPopupView>();
            stageUnlock.SetLockedStage(chapter, stage, GameSelection);
            // Only a successful unlock animates and redraws this tile; a failed one leaves it
            // unchanged.
            stageUnlock.StageUnlockResult = (bool unlockSuccess) =>
            {
                if (unlockSuccess)
                {
                    AnimateFreeTrialStage();
                }
            };
            CarPuzzlesBehaviorEventsHelper.LogShowStageUnlockVIP(this.GameSelection.GameName(), "click_lock_stage", this.stage, chapter);
        }
        // Logged for both locked and unlocked taps.
        CarPuzzlesBehaviorEventsHelper.LogClickStagePage(this.GameSelection.GameName(), "click_stage");
    }

    /// <summary>
    /// The scale goes to (1.05, 0.88) over 0.167s, then to (0.9, 1.1) over 0.083s, then back to 1
    /// over 0.083s, about 0.333s in all. The redraw at 0.25s falls in the last step and uses
    /// progress 0 with the stage's real game count instead of the default 240.
    /// </summary>
    public void AnimateFreeTrialStage()
    {
        var sequence = DOTween.Sequence();
        //append spring animation
        DOTween.Sequence().Append(m_ContentContainer.DOScale(new Vector3(1.05f, 0.88f, 1f), 0.167f))
                                 .Append(m_ContentContainer.DOScale(new Vector3(0.9f, 1.1f, 1f), 0.083f))
                                 .Append(m_ContentContainer.DOScale(Vector3.one, 0.083f))
                .InsertCallback(0.25f, () =>
                {
                    RenderStageItem(chapter, stage, GameCompleteState.playing, 0, this.GameSelection.StageGameCount(chapter, stage));
                });
    }


    /// <summary>
    /// Delegates to the GameSelectionItemAnimation fetched in Awake.
    /// </summary>
    public void PlaySpringEffect()
    {
        m_ItemAnimation.PlayItemAnimation();
    }

}

/*
 * Renders one game tile: stars, a 1-based global number and its color, and background, shadow and
 * pressed sprites taken from GameSelection's config by completion state, with free-trial games
 * always styled as played. RenderItem stores chapter, stage, game and state, which the sprite
 * helpers and the click handler later read, so GameSelection must be assigned and RenderItem
 * called before they run. A click forwards the selection to GameSelection and logs analytics,
 * except when it lands on the first non-free-trial game after a free-trial one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LetMeOutGameSelectionItem : MonoBehaviour
{
    [SerializeField]
    private Image background;
    [SerializeField]
    private Image backgroundShadow;

    [SerializeField]
    private Button actionButton;
    [SerializeField]
    private LetMeOutButtonStateListener buttonStateListener;

    [SerializeField]
    private Text gameNumber;
    
    [SerializeField]
    private List<Image> stars;
    [SerializeField]
    private bool hideNumberForFuturePlay;
    [SerializeField]
    private Image freeTrialIcon;
    [SerializeField]
    private Sprite freeTrialNormalSprite;
    [SerializeField]
    private Sprite freeTrialPressedSprite;


    public GameSelectionController GameSelection;
    private CommonPressedEffect m_PressedEffect;

    private GameCompleteState state;
    private int chapter;
    private int stage;
    private int game;

    /// <summary>
    /// Computed again from the stored coordinates on every read.
    /// </summary>
    public int GlobalIndex{
        get{ return GameSelection.GameGlobalIndex(chapter,stage,game); }
    }

    void Awake()
    {
        m_PressedEffect = transform.GetComponentInChildren<CommonPressedEffect>();

        actionButton.onClick.AddListener(onGameSelected);
        if (buttonStateListener != null)
        {
            // The press listener only swaps the free-trial icon between its normal and pressed
            // sprites.
            buttonStateListener.pressStateChanged = onPressStateChanged;
        }
    }

    private void onPressStateChanged(bool isPressed)
    {
        if (freeTrialIcon != null)
        {
            freeTrialIcon.sprite = isPressed ? freeTrialPressedSprite : freeTrialNormalSprite;
        }
    }

    public void RenderItem(int chapter, int stage, int game, int starCount, GameCompleteState state)
    {
        this.chapter = chapter;
        this.stage = stage;
        this.game = game;
        this.state = state;
        // Only stars whose active state differs are toggled; for example, starCount 2 with 3 star
        // images shows the first two and hides the third.
        for (int i = 0; i < stars.Count; i++)
        {
            bool shouldShow = i < starCount;
            if (stars[i].gameObject.activeSelf != shouldShow)
            {
                stars[i].gameObject.SetActive(i < starCount);
            }
        }
        int globalIndex = GameSelection.GameGlobalIndex(chapter,stage, game);
        // The global index is 0-based, so it is shown plus one.
        gameNumber.text = (globalIndex + 1).ToString();
        gameNumber.color = gameNumberColor(state);

        // The number is hidden only when the inspector flag is set and the game is future_play.
        bool hideNumber = hideNumberForFuturePlay && state == GameCompleteState.future_play;
        gameNumber.gameObject.SetActive(!hideNumber);


        background.sprite = bgSprite(state);
        m_PressedEffect.enabled = state != GameCompleteState.future_play;
        mUpdateSpriteState();


        if (freeTrialIcon != null)
        {
            freeTrialIcon.gameObject.SetActive(GameSelection.IsFreeTrialGame(chapter, stage, game));
        }

        // The shadow image is optional; when present, it is disabled whenever no shadow sprite
        // matches the state.
        if (backgroundShadow == null)
        {
            return;
        }
        Sprite bgShadow = bgShadowSprite(state);
        if (bgShadow != null)
        {
            backgroundShadow.enabled = true;
            backgroundShadow.sprite = bgShadow;
        }
        else
        {
            backgroundShadow.enabled = false;
        }
    }

    private void mUpdateSpriteState()
    {
        // A fresh SpriteState is built on each call, so future_play tiles get no pressed sprite
        // unless they are free trial; the free-trial check comes last and overrides the state.
        SpriteState spriteState = new SpriteState();
        if (state == GameCompleteState.played)
        {
            spriteState.pressedSprite = GameSelection.ConfigObject().GameSelectionItemPlayedPressedSprite;
        }
        if (state == GameCompleteState.playing)
        {
            spriteState.pressedSprite = GameSelection.ConfigObject().GameSelectionItemPlayingPressedSprite;
        }
        if (GameSelection.IsFreeTrialGame(chapter, stage, game))
        {
            spriteState.pressedSprite = GameSelection.ConfigObject().GameSelectionItemPlayedPressedSprite;            
        }
        actionButton.spriteState = spriteState;
    }      

    private Sprite bgSprite(GameCompleteState state){
        if (GameSelection.IsFreeTrialGame(chapter, stage, game))
        {
            return GameSelection.ConfigObject().GameSelectionItemPlayedNormalSprite;
        }
        switch(state){
            case GameCompleteState.played:
                return GameSelection.ConfigObject().GameSelectionItemPlayedNormalSprite;
            case GameCompleteState.playing:
                return GameSelection.ConfigObject().GameSelectionItemPlayingNormalSprite;
            case GameCompleteState.future_play:
                return GameSelection.ConfigObject().GameSelectionItemFutureNormalSprite;
        }
        // Returns null for states other than the three listed.
        return null;
    }

    private Sprite bgShadowSprite(GameCompleteState state)
    {
        if (GameSelection.IsFreeTrialGame(chapter, stage, game))
        {
            return GameSelection.ConfigObject().GameSelectionItemPlayedShadowSprite;
        }

        switch (state)
        {
            case GameCompleteState.played:
                return GameSelection.ConfigObject().GameSelectionItemPlayedShadowSprite;
            case GameCompleteState.playing:
                return GameSelection.ConfigObject().GameSelectionItemPlayingShadowSprite;
            case GameCompleteState.future_play:
                return GameSelection.ConfigObject().GameSelectionItemFutureShadowSprite;
        }
        return null;
    }

    private Color gameNumberColor(GameCompleteState state)
    {        
        if (GameSelection.IsFreeTrialGame(chapter, stage, game))
        {
            return GameSelection.ConfigObject().GameSelectionItemPlayedNumberColor;
        }
        switch (state)
        {
            case GameCompleteState.played:
                return GameSelection.ConfigObject().GameSelectionItemPlayedNumberColor;
            case GameCompleteState.playing:
                return GameSelection.ConfigObject().GameSelectionItemPlayingNumberColor;
            case GameCompleteState.future_play:
            // Any unlisted state falls back to the future-play color.
            default:
                return GameSelection.ConfigObject().GameSelectionItemFuturePlayNumberColor;                
        }
    }

    private void onGameSelected()
    {       
        // When the previous game in this stage is free trial and this one is not, only a debug
        // message is logged and DidClickGameItem is not called; for example, with games 0-2 free,
        // tapping game 3 takes this path. Game 0 never does.
        if (game > 0 && GameSelection.IsFreeTrialGame(chapter, stage, game - 1) && !GameSelection.IsFreeTrialGame(chapter, stage, game))
        {
            Debug.Log("show vip view");
        }
        else
        {
            GameSelection.DidClickGameItem(chapter, stage, game);

            int globalIndex = GameSelection.GameGlobalIndex(chapter, stage, game);
            CarPuzzlesBehaviorEventsHelper.LogStartLevelGame(GameSelection.GameName(), "level_page", globalIndex, "main_game", InstanceHolder.CoinManager.Coins);
            CarPuzzlesBehaviorEventsHelper.LogClickLevelPage(GameSelection.GameName(), "click_level");
        }      
    }
}

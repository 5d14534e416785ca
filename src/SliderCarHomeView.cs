/*
 * Home screen showing the current level and buttons for play, settings and VIP. It subscribes to
 * the purchase manager's VIP events to swap the VIP button sprite, and refreshes the level label
 * on start and each time it appears again. Play either enters the guide or picks the lowest
 * playable game not yet played and stores it as the gaming manager's current game before opening
 * the gaming view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SlideCarGame;
using DG.Tweening;

public class SliderCarHomeView : WindowViewController
{
    [SerializeField]private Button playBtn;
    [SerializeField]private Button settingBtn;
    [SerializeField]private Button vipBtn;
    [SerializeField]private Text curLevel;

    private void Start()
    {
        MonoSingleton<PurchaseManager>.Instance.VIPActivated += VIPDidActivated;
        MonoSingleton<PurchaseManager>.Instance.VIPDeactivated += VIPDidDeactivated;

        playBtn.onClick.AddListener(onClickPlayBtn);
        settingBtn.onClick.AddListener(onClickSettingBtn);
        vipBtn.onClick.AddListener(onClickVIPBtn);
        
        CoinIconView.PlaceCoinIconInView(transform, "slide_car_home_page");
        mRefreshHomeUI();
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayBGM();
    }

    public override void ViewDidAppear(WindowViewInfo previousView)
    {
        mRefreshHomeUI();
    }

    private void mRefreshHomeUI()
    {
        var info = Singleton<SCGamingManager>.Instance.currentGameInfo;
        // The global index starts at zero, so the first game (index 0) shows as Lv. 1.
        var level = SlideCarGameProgressManager.Instance.GameGlobalIndex(info.Chapter, info.Stage, info.Game)+1;
        curLevel.text = $"Lv. {level}";
    }
    
    // ui action
    
    private void onClickPlayBtn()
    {
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayButtonClickSound();

        if (Singleton<SCGamingManager>.Instance.ShouldShowGuide())
        {
            Singleton<SCGamingManager>.Instance.EnterGuide();
            WindowManagerV2.ShowView("SlideCarGuidingView");
        }
        else
        {
            var minGame = SlideCarGameProgressManager.Instance.MinPlayableButNotPlayedGame();
            // The chosen game becomes the current game before the gaming view opens; its global
            // index and the coin count go into the start log.
            Singleton<SCGamingManager>.Instance.currentGameInfo = minGame;
            
            WindowManagerV2.ShowView("SlideCarGamingView");
            var globalIndex = SlideCarGameProgressManager.Instance.GameGlobalIndex(minGame.Chapter,minGame.Stage, minGame.Game);
            CarPuzzlesBehaviorEventsHelper.LogStartLevelGame("sysavo", "home_page", globalIndex, "main_game", InstanceHolder.CoinManager.Coins);
            CarPuzzlesBehaviorEventsHelper.LogClickHomePage("sysavo");
        }
    }

    private void onClickSettingBtn()
    {
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        // Debug builds call JieSuo before the settings view opens.
        if (Debug.isDebugBuild)
        {
            MonoSingleton<PurchaseManager>.Instance.JieSuo();
        }
        WindowManagerV2.ShowView("SliderCarSettingView");
    }

    private void onClickVIPBtn()
    {
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        MemberShipView.ShowMemberShipView(MemberShipView.MembershipShowPosition.in_game, "home",
            "buy_subscription_home_button");
    }
    
    private void VIPDidActivated()
    {
        // Both sprites load from the SysaVoUI atlas; only the sprite name differs between active
        // and inactive VIP.
        vipBtn.image.sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("home_btn_vip", "SysaVoUI");
    }
    
    private void VIPDidDeactivated()
    {
        vipBtn.image.sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("home_btn_get_vip", "SysaVoUI");
    }
    
    // animation
    
    private IEnumerator ShowPlayButtonAnimation()
    {
        // Y scale starts at 0.5714286, then after one frame rises to 1.0612245 over 0.1333 s, and
        // then settles back to 1 over 0.1 s.
        playBtn.transform.localScale = new Vector2(1, 0.5714286f);
        yield return null;
        playBtn.transform.DOScaleY(1.0612245f, 0.13333334f);
        yield return new WaitForSeconds(0.13333334f);
        playBtn.transform.DOScaleY(1, 0.1f);
    }
}

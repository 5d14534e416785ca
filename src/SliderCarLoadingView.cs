/*
 * Loading screen whose slider creeps up each frame while purchase data, game progress and native
 * sounds load, one step per frame. The slider switches to a fast rate after a 7 s timeout or when
 * the main-scene event allows it. Once the slider reaches 1 and the data is loaded, it closes
 * itself and opens the home view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SliderCarLoadingView : WindowManagerV2
{
    private const float sLoadingTimeOutDuration = 7f;
    private const float sValueOffsetMaxValue = 0.1f;
    
    [SerializeField] private Slider mSlider;
    private float mSliderValueOffset;
    private bool isDataInit;

    private void Awake()
    {
        GameSetup.WillIntoMainScene += this.PrepareEnterHomeView;
        StartCoroutine(WaitingEnterHomeView());
        // At 0.002142857 per frame the bar needs about 467 frames to fill; the fast rate of 0.1
        // needs 10.
        mSliderValueOffset = 0.002142857f;
        StartCoroutine(m_LoadData());
    }

    IEnumerator m_LoadData()
    {
        yield return null;
        MonoSingleton<PurchaseManager>.Instance.InitPurchaseData();
        yield return null;
        SlideCarGame.SlideCarGameProgressManager.Instance.InitData();
        yield return null;
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
        yield return 0.2f;
        isDataInit = true;
    }

    private void OnDestroy()
    {
        GameSetup.WillIntoMainScene -= this.PrepareEnterHomeView;
    }

    void Update()
    {
        if (mSlider.value >= 1 && isDataInit)
        {
            EnterHomeView();
        }
        mSlider.value += mSliderValueOffset;
    }

    private IEnumerator WaitingEnterHomeView()
    {
        yield return new WaitForSeconds(sLoadingTimeOutDuration);
        WillEnterHomeView();
    }
    
    private void PrepareEnterHomeView(string scene = "", bool success = false)
    {
        // Speeds up when the event reports no success or when the stored confirmed flag is
        // nonzero; a success without the flag leaves the bar waiting for the timeout.
        var result = !success || Convert.ToBoolean(PlayerPrefs.GetInt("LMO_UserMode_Confirmed", 0));
        if (result)
        {
            WillEnterHomeView();
        }
    }

    private void WillEnterHomeView()
    {
        mSliderValueOffset = sValueOffsetMaxValue;
    }

    private void EnterHomeView()
    {
        WindowManagerV2.CloseView();
        WindowManagerV2.ShowView("SliderCarHomeView");
    }
}

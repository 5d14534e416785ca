/*
 * Central sound player, plus the hooks that connect shared features to this game. Short effects go
 * through a native Android object. The static constructor fetches Unity's current activity over
 * JNI and builds the audio helper once. PreloadAndroidNativeSound loads four mp3 clips and caches
 * their native IDs by name, and each Play*Sound method looks up a cached ID and plays it.
 * Game-start audio and background music go through HQSound and SoundManager instead. Two
 * PlayerPrefs flags, both on by default, gate playback but not stopping. LMGCommonFeaturesConfig
 * supplies this player, the shop, the membership view and alert animations to the common feature
 * code.
 */
using System.Collections.Generic;
using EazyTools.SoundManager;
using UnityEngine;

namespace SysaVo
{
    public class SysaVoSoundPlayer : Singleton<SysaVoSoundPlayer>, ICommonSoundPlayer
    {
        /// android sound loader

        public static AndroidJavaClass s_UnityActivityClass;
        public static AndroidJavaObject s_ActivityObj;
        private static AndroidJavaObject s_SoundObj;

        /// <summary>
        /// Runs once, before the type is first used, so every static call below can rely on
        /// s_SoundObj existing; it depends on the Android JNI classes.
        /// </summary>
        static SysaVoSoundPlayer()
        {
            s_UnityActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            s_ActivityObj = s_UnityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");
            s_SoundObj = new AndroidJavaObject("com.catsknead.androidsoundfix.AudioCenter", 5, s_ActivityObj);
        }

        /// android sound loader end

        Dictionary<string, int> m_SoundIdList = new Dictionary<string, int>();

        #region sound process

        /// <summary>
        /// Must run once before any Play*Sound call; a second call throws, because Dictionary.Add
        /// rejects keys already present.
        /// </summary>
        public void PreloadAndroidNativeSound()
        {
            m_SoundIdList.Add("Button_Click", loadSound("Button_Click", "mp3"));
            m_SoundIdList.Add("Stage_Slide", loadSound("Stage_Slide", "mp3"));
            m_SoundIdList.Add("LuckDraw_scroll", loadSound("LuckDraw_scroll", "mp3"));
            m_SoundIdList.Add("LuckDraw_get_coinsReward", loadSound("LuckDraw_get_coinsReward", "mp3"));
        }

        public void PlayButtonClickSound()
        {
            if (!CanPlaySound)
            {
                return;
            }
            // Reads the ID cached on the singleton instance; if preload never ran, the indexer
            // throws KeyNotFoundException.
            int btnClickId = Singleton<SysaVoSoundPlayer>.Instance.m_SoundIdList["Button_Click"];
            playSound(btnClickId);
        }

        public void PlayStageSlideSound()
        {
            if (!CanPlaySound)
            {
                return;
            }
            int stageSlideId = Singleton<SysaVoSoundPlayer>.Instance.m_SoundIdList["Stage_Slide"];
            playSound(stageSlideId);
        }

        public void PlayLuckDrawScrollSound()
        {
            if (!CanPlaySound)
            {
                return;
            }
            int luckdrawScrollID = Singleton<SysaVoSoundPlayer>.Instance.m_SoundIdList["LuckDraw_scroll"];
            playSound(luckdrawScrollID);
        }

        public void PlayLuckDrawGetCoinRewardSound()
        {
            if (!CanPlaySound)
            {
                return;
            }
            int luckdrawGetRewardID = Singleton<SysaVoSoundPlayer>.Instance.m_SoundIdList["LuckDraw_get_coinsReward"];
            playSound(luckdrawGetRewardID);
        }

        #endregion

        public static void playSound(int soundId)
        {
            s_SoundObj.Call("playSound", soundId);
        }

        /// <summary>
        /// Builds a path under Sounds/; for example, ("Button_Click", "mp3") gives
        /// "Sounds/Button_Click.mp3". The extension defaults to wav, and the native call returns
        /// the int ID later passed to playSound.
        /// </summary>
        public static int loadSound(string soundName, string extensions = "wav")
        {
            string path = "Sounds/" + soundName + "." + extensions;

            return s_SoundObj.Call<int>("loadSound", path);
        }


        public void PlayGameStart()
        {
            if (!CanPlaySound)
            {
                return;
            }
            HQSound.PlaySound("SysaVo_Game_Start", false, 0.80f);
        }

        /// <summary>
        /// Not gated by CanPlaySound, so the clip can still be stopped after sound was turned off
        /// while it played.
        /// </summary>
        public void StopGameStart()
        {
            HQSound.StopAudio("SysaVo_Game_Start");
        }

        public void PlayBGM()
        {
            if (!CanPlayBGM)
            {
                return;
            }
            HQSound.PlayMusic("SysaVo_BGM", 1f, true);
        }

        public void StopBGM(bool fade = true)
        {
            // Also not gated, so turning music off can still silence a track already playing; fade
            // selects a 1-second fade, otherwise -1 is passed.
            SoundManager.StopAllMusic(fade ? 1f : -1);
        }

        /// <summary>
        /// Stored as an int. The default of 1 means enabled on first launch, and the setter saves
        /// at once so the choice survives an abrupt exit.
        /// </summary>
        public bool CanPlayBGM
        {
            get
            {
                return PlayerPrefs.GetInt("CanPlayBGM", 1) > 0;
            }
            set
            {
                PlayerPrefs.SetInt("CanPlayBGM", value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Same scheme under its own key; this flag gates the native effects and the game-start
        /// clip.
        /// </summary>
        public bool CanPlaySound
        {
            get
            {
                return PlayerPrefs.GetInt("CanPlaySound", 1) > 0;
            }
            set
            {
                PlayerPrefs.SetInt("CanPlaySound", value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }


    //common feature process
    public class LMGCommonFeaturesConfig : CommonFeaturesConfig
    {
        protected override ICommonSoundPlayer CommonSoundPlayer()
        {
            // Shared code plays its sounds through this player, so the same preload and setting
            // rules apply there.
            return Singleton<SysaVoSoundPlayer>.Instance;
        }

        protected override void CoinIconClickAction(string fromInfo)
        {
            PurchaseStoreView.ShowShopView(fromInfo);
        }

        protected override void GotoMembershipViewActionAtChapterUnlock(string gameName)
        {
            MemberShipView.ShowMemberShipView(MemberShipView.MembershipShowPosition.in_game,
                                                    "click_chapter_unlock_view",
                                                    "buy_subscription_from_unlock_chapter", gameName);
        }

        protected override void GotoStoreViewActionAtChapterUnlock(string gameName)
        {
            // For example, gameName "plumber" gives "click_unlcok_plumber_chapter_by_coins" as the
            // shop's source tag.
            var fromInfo = string.Format("click_unlcok_{0}_chapter_by_coins", gameName);
            PurchaseStoreView.ShowShopView(fromInfo);
        }

        //gotovipview at stageunlock
        protected override void GotoMembershipViewActionAtStageUnlock(string gameName)
        {

            MemberShipView.ShowMemberShipView(MemberShipView.MembershipShowPosition.in_game,
                                                             "click_stage_unlock_vip",
                                                             "buy_subscription_from_unlock_stage", gameName);
        }

        protected override void GotoStoreViewActionAtStageUnlock(string gameName)
        {
            // For example, gameName "plumber" gives "click_unlock_plumber_stage_by_coins".
            var fromInfo = string.Format("click_unlock_{0}_stage_by_coins", gameName);
            PurchaseStoreView.ShowShopView(fromInfo);
        }

        //alert
        protected override void PlayGameAlertAppearEffect(UnityEngine.UI.Image image, GameObject ob)
        {
                // Both alert hooks use the fall-down animations held by AlertEffectHolder.
                MonoSingleton<AlertEffectHolder>.Instance.PlayFallDownAppearAnimation(image, ob);
        }

        protected override void PlayGameAlertDisappearEffect(UnityEngine.UI.Image image, GameObject ob, System.Action complete)
        {
                MonoSingleton<AlertEffectHolder>.Instance.PlayFallDownDisappearAnimation(image, ob, complete);
        }

    }
}

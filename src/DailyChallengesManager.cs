/*
 * Loads a list of per-day puzzle configurations from a JSON resource and tracks, for three
 * mini-games, how many of today's levels the player has cleared, saving the counts in PlayerPrefs.
 * The constructor parses the configuration, restores the three counters and stores the first-login
 * time once. It then calls ShowNewDailyChallenge, which zeroes all counters whenever the day index
 * differs from the one last saved. The day index is the number of natural days since that first
 * login, capped at 29. The CurSliderCar, CurPlumber and CurLineLink getters read the cached
 * CurDailyChallengeIndex field, so they use the day last computed by the curDailyChallengeIndex
 * getter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class DailyChallengesManager : Singleton<DailyChallengesManager>
{
    public Action<UserCoinManager.GameTypeForCoin> ChallengePassedAction;
    public DailyPuzzleLevelConfigList alldailychallenges = new DailyPuzzleLevelConfigList();
    private int CurDailyChallengeIndex;
    public int SliderCarProgress;
    public int plumbergameProgress;
    public int LineLinkProgress;
    public DailyChallengesManager()
    {
        // Parses the JSON resource only when the list from the field initializer holds no entries,
        // and the parsed list replaces it.
        if (alldailychallenges.configlist.Count < 1)
        {
            TextAsset alldailychallengesjson = Resources.Load<TextAsset>("DailyPuzzleConfig/DailyChallengesConfigs");
            alldailychallenges = JsonMapper.ToObject<DailyPuzzleLevelConfigList>(alldailychallengesjson.text);
        }
        SliderCarProgress = PlayerPrefs.GetInt("SysaVo_DailyPuzzle_SliderCarProgress", 0);
        plumbergameProgress = PlayerPrefs.GetInt("SysaVo_DailyPuzzle_plumbergameProgress", 0);
        LineLinkProgress = PlayerPrefs.GetInt("SysaVo_DailyPuzzle_LineLinkProgress", 0);
        // Written only once, so every later day index is counted from the first launch.
        if(!PlayerPrefs.HasKey("SysaVo_DailyPuzzle_FristLogintime"))
            PlayerPrefs.SetString("SysaVo_DailyPuzzle_FristLogintime", TimeUtils.GetCurrentLocalSeconds().ToString());
        ShowNewDailyChallenge();
    }

    public int curDailyChallengeIndex
    {
        get
        {
            string fristLogintime = PlayerPrefs.GetString("SysaVo_DailyPuzzle_FristLogintime", "0");
            long _fristLogintime = Convert.ToInt64(fristLogintime);
            // Example: a first login three natural days ago gives 3, and forty days ago gives
            // min(40, 29) = 29. The Cur* getters depend on the field being written here.
            CurDailyChallengeIndex = Math.Min(TimeUtils.DiffNaturalDay(TimeUtils.GetCurrentLocalSeconds(), _fristLogintime), 29);
            return CurDailyChallengeIndex;
        }

    }

    public SliderCarlevelconfig CurSliderCar
    {
        get
        {
            // Both indexes are clamped to the last entry. With 20 day entries and a day index of
            // 25 the day is 19, and a progress of 3 with 3 levels selects level 2.
            int dayIndex = Mathf.Min(CurDailyChallengeIndex, alldailychallenges.configlist.Count - 1);
            List<SliderCarlevelconfig> cars= alldailychallenges.configlist[dayIndex].SliderCarlevels;
            int levelIndex = Mathf.Min(SliderCarProgress, cars.Count - 1);
            return cars[levelIndex];
        }
    }

    public Plumberlevelconfig CurPlumber
    {
        get
        {
            int dayIndex = Mathf.Min(CurDailyChallengeIndex, alldailychallenges.configlist.Count - 1);
            List<Plumberlevelconfig> plumbers = alldailychallenges.configlist[dayIndex].Plumberlevels;
            int levelIndex = Mathf.Min(plumbergameProgress, plumbers.Count - 1);
            return plumbers[levelIndex];
        }
    }

    public LineLinklevelconfig CurLineLink
    {
        get
        {
            int dayIndex = Mathf.Min(CurDailyChallengeIndex, alldailychallenges.configlist.Count - 1);
            List<LineLinklevelconfig> lineLinks = alldailychallenges.configlist[dayIndex].linelinklevels;
            int levelIndex = Mathf.Min(LineLinkProgress, lineLinks.Count - 1);
            return lineLinks[levelIndex];
        }
    }
    private void SaveProgress()
    {
        PlayerPrefs.SetInt("SysaVo_DailyPuzzle_SliderCarProgress", SliderCarProgress);
        PlayerPrefs.SetInt("SysaVo_DailyPuzzle_plumbergameProgress", plumbergameProgress);
        PlayerPrefs.SetInt("SysaVo_DailyPuzzle_LineLinkProgress", LineLinkProgress);
        PlayerPrefs.Save();
    }
    private void ShowNewDailyChallenge()
    {
        int lastLoginDate = PlayerPrefs.GetInt("SysaVo_DailyPuzzle_LastLoginDate", 0);
        // On the very first day the stored default 0 equals the index 0, so nothing is reset.
        if (lastLoginDate != curDailyChallengeIndex)
        {
            PlayerPrefs.SetInt("SysaVo_DailyPuzzle_LastLoginDate", curDailyChallengeIndex);
            SliderCarProgress = 0;
            plumbergameProgress = 0;
            LineLinkProgress = 0;
            SaveProgress();
        }
    }
    public void addSliderCargameProgress()
    {
        // Progress stops at 3, and further calls neither increment nor save.
        if(SliderCarProgress == 3)
        {
            return;
        }
        SliderCarProgress++;
        SaveProgress();
    }

    public void addplumberProgress()
    {
        if (plumbergameProgress == 3)
        {
            return;
        }
        plumbergameProgress++;
        SaveProgress();
    }

    public void addLineLinkProgress()
    {
        if (LineLinkProgress == 3)
        {
            return;
        }
        LineLinkProgress++;
        SaveProgress();
    }
}

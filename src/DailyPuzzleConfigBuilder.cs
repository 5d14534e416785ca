/*
 * Generates a month of daily puzzle picks and saves them as JSON. Start builds 30 daily entries,
 * and each entry holds three slider-car, three plumber and three line-link levels. Each level
 * comes from the Create*config methods for difficulty tiers 1, 2 and 3, in that order. Each method
 * maps a tier to random chapter, stage and game indices using Unity's integer Random.Range, whose
 * upper bound is exclusive. The finished list is serialized with LitJson and written to a file
 * under Assets/Resources, replacing any earlier file.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyPuzzleConfigBuilder : MonoBehaviour {
    DailyPuzzleLevelConfigList configList = new DailyPuzzleLevelConfigList ();

    void Start()
    {
        // One entry per day, 30 in all; because every pick is random, each run produces different
        // output.
        for(int i =0;i< 30;i++)
        {
            DailyPuzzleLevelConfig l_config = new DailyPuzzleLevelConfig();
            
            // j runs 1 to 3, so index 0 of each list is always the easiest tier and index 2 the
            // hardest.
            for(int j= 1; j <4;j++)
            {
                l_config.SliderCarlevels.Add(CreateSliderCarconfig(j));
                l_config.Plumberlevels.Add(CreatePlumberconfig(j));
                l_config.linelinklevels.Add(CreateLineLinkconfig(j));
            }
            configList.configlist.Add(l_config);
        }
        string jsontxt = LitJson.JsonMapper.ToJson(configList);
        // This is a relative path, resolved against the working directory, which is the project
        // root when run in the editor; the folder must already exist or StreamWriter throws.
        string filepath = "Assets/Resources/DailyPuzzleConfig/DailyChallengesConfigs.json";
        var sw = new System.IO.StreamWriter(filepath);
        sw.Write(jsontxt);
        sw.Close();
        sw.Dispose();
    }


    /// <summary>
    /// Tier 1 gives chapter 0, stage 0–1, game 0–79. Tier 2 gives chapter 0, stage 2–4, game 0–99.
    /// Tier 3 moves to chapter 1, stage 0–2, game 0–99. Any other levelnum returns all zeros.
    /// </summary>
    private SliderCarlevelconfig CreateSliderCarconfig(int levelnum)
    {
        SliderCarlevelconfig config = new SliderCarlevelconfig();
        if(levelnum == 1)
        {
            config.chapter = 0;
            config.stage = UnityEngine.Random.Range(0, 2);
            config.game = UnityEngine.Random.Range(0, 80);
            return config;
        }else if(levelnum == 2)
        {
            config.chapter = 0;
            config.stage = UnityEngine.Random.Range(2, 5);
            config.game = UnityEngine.Random.Range(0, 100);
            return config;
        }else if(levelnum == 3)
        {
            config.chapter = 1;
            config.stage = UnityEngine.Random.Range(0, 3);
            config.game = UnityEngine.Random.Range(0, 100);
            return config;
        }
        else
        {
            return config;
        }

    }

    /// <summary>
    /// Chapter is always 0. Tier 1 picks stage 0 or 1 and caps the game by stage (0–14 for stage 0,
    /// 0–34 for stage 1), then returns early so the shared game pick below can't overwrite it.
    /// Tiers 2 and 3 fix the stage at 2 or 3 and take game 0–49; unknown tiers fall through with
    /// stage 0.
    /// </summary>
    private Plumberlevelconfig CreatePlumberconfig(int levelnum)
    {
        Plumberlevelconfig config = new Plumberlevelconfig();
        config.chapter = 0;
        if (levelnum == 1)
        {
            config.stage = UnityEngine.Random.Range(0, 2);

            if(config.stage == 0)
            {
                config.game = UnityEngine.Random.Range(0, 15);
            }else
            {
                config.game = UnityEngine.Random.Range(0, 35);
            }

            return config;
        }
        else if (levelnum == 2)
        {
            config.stage = 2;
        }
        else if (levelnum == 3)
        {
            config.stage = 3;
        }
        config.game = UnityEngine.Random.Range(0, 50);
        return config;
    }

    private LineLinklevelconfig CreateLineLinkconfig(int levelnum)
    {
        LineLinklevelconfig config = new LineLinklevelconfig();
        if (levelnum == 1)
        {
            config.chapter = 0;
            config.stage = UnityEngine.Random.Range(1, 8);
            config.game = UnityEngine.Random.Range(0, 100);
            return config;
        }
        else if (levelnum == 2)
        {
            // Chapter is 1 or 2, and chapter 2 is held to stages 0–2 here. Tier 3 starts chapter 2
            // at stage 3, so the two tiers never pick the same chapter-2 stage.
            config.chapter = UnityEngine.Random.Range(1, 3);
            if(config.chapter == 2)
            {
                config.stage = UnityEngine.Random.Range(0, 3);
            }else
            {
                config.stage = UnityEngine.Random.Range(0, 10);
            }
        }
        else if (levelnum == 3)
        {
            // Chapter is 2, 3 or 4; for example, a roll of 2 gives stage 3–9 and a roll of 4 gives
            // stage 0–9.
            config.chapter = UnityEngine.Random.Range(2, 5);
            if (config.chapter == 2)
            {
                config.stage = UnityEngine.Random.Range(3, 10);
            }
            else
            {
                config.stage = UnityEngine.Random.Range(0, 10);
            }
        }
        config.game = UnityEngine.Random.Range(0, 100);
        return config;
    }
}

/// <summary>
/// The lists are created in the constructor so Start can Add to them at once.
/// </summary>
public class DailyPuzzleLevelConfig
{
    public List<SliderCarlevelconfig> SliderCarlevels;
    public List<Plumberlevelconfig> Plumberlevels;
    public List<LineLinklevelconfig> linelinklevels;
    public DailyPuzzleLevelConfig()
    {
        SliderCarlevels = new List<SliderCarlevelconfig>();
        Plumberlevels = new List<Plumberlevelconfig>();
        linelinklevels = new List<LineLinklevelconfig>();
    }
}

/// <summary>
/// Root object handed to LitJson; its public field name becomes the key of the JSON array.
/// </summary>
public class DailyPuzzleLevelConfigList
{
    public List<DailyPuzzleLevelConfig> configlist;
    public DailyPuzzleLevelConfigList()
    {
        configlist = new List<DailyPuzzleLevelConfig>();

    }
}

public class SliderCarlevelconfig
{
   public int chapter;
   public int stage;
   public int game;
}

public class Plumberlevelconfig
{
   public int chapter;
   public int stage;
   public int game;
}

public class LineLinklevelconfig
{
   public int chapter;
   public int stage;
   public int game;

}

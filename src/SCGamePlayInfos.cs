/// <summary>
/// Keeps a per-game entry count in PlayerPrefs under a key formatted from chapter, stage and game.
/// It reports a game as passed from the progress manager's star count, and sends start, finish and
/// fail events to the event logger, each labelled with the game's 1-based global level number.
/// </summary>
public class SCGamePlayInfos
{
	private static string GameKey(int chapter, int stage, int game)
	{
		return string.Format("SysaVo{0}_{1}_{2}_Key", chapter, stage, game);
	}
	
	public static void EnterGame(int chapter, int stage, int game)
	{
		string key = GameKey (chapter, stage, game);
		// A game never entered reads as 0; the new count is saved right away.
		int playCount = UnityEngine.PlayerPrefs.GetInt (key, 0);
		playCount++;
		UnityEngine.PlayerPrefs.SetInt (key, playCount);
		UnityEngine.PlayerPrefs.Save ();
	}
	
	public static bool DidGamePlayed(int chapter, int stage, int game)
	{
		string key = GameKey (chapter, stage, game);
		int playCount = UnityEngine.PlayerPrefs.GetInt (key, 0);
		// EnterGame counts the current visit too, so this is true only from the second entry on.
		return playCount > 1;
	}

	public static bool DidGamePassed (int chapter, int stage, int game)
	{
		var slideCarGameProgressMgr = SlideCarGame.SlideCarGameProgressManager.Instance;
		return slideCarGameProgressMgr.GameStars(chapter, stage, game) > 0;
	}

	public static void RecordGameStart (int chapter, int stage, int game)
	{
		var slideCarGameProgressMgr = SlideCarGame.SlideCarGameProgressManager.Instance;
		// The progress manager's global index is 0-based; adding 1 turns index 0 into level_1.
		int levelIndex = slideCarGameProgressMgr.GameGlobalIndex (chapter, stage, game) + 1;
		Singleton<EventLogger>.Instance.OnStartGameLevel ("level_" + levelIndex);
	}

	public static void RecordGameFinished (int chapter, int stage, int game)
	{
		var slideCarGameProgressMgr = SlideCarGame.SlideCarGameProgressManager.Instance;
		int levelIndex = slideCarGameProgressMgr.GameGlobalIndex (chapter, stage, game) + 1;
		Singleton<EventLogger>.Instance.OnFinishGameLevel ("level_" + levelIndex);
	}

	public static void RecordGameFailed (int chapter, int stage, int game)
	{
		var slideCarGameProgressMgr = SlideCarGame.SlideCarGameProgressManager.Instance;
		int levelIndex = slideCarGameProgressMgr.GameGlobalIndex (chapter, stage, game) + 1;
		Singleton<EventLogger>.Instance.OnFailGameLevel ("level_" + levelIndex);
	}
}

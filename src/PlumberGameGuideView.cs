/*
 * A guide screen that, on start, hides the no-touch blocker, points the mask at the target, then
 * builds the puzzle board. LoadGameView loads level data, creates a 648 by 648 scene builder,
 * hands it the optional daily puzzle data and callback plus this view, and builds blocks before
 * the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using PlumberGame;

public class PlumberGameGuideView : MonoBehaviour
{
	[SerializeField] private DALTALINGuideMaskView Mask;
	[SerializeField] private RectTransform Target;

	private PlumberGameSceneBuilder SceneBuilder;



	public GameObject GuideHand;

	public GameObject NoTouch;
	public PlumberGamelevel DailyPuzzleLevelData;
	public System.Action DailyPuzzlePassed;
	PlumberGameItem GuideItem;


	// Use this for initialization
	void Start()
	{
		NoTouch.SetActive (false);
		Mask.SetTarget(Target,1);
		
		LoadGameView ();
	}
	public void LoadGameView(){
		Singleton<PlumbergameDataManager> .Instance.LoadPlumberGameData (new PlumberGamelevel (0, -1, -1));

		float boardSize = 648;
		SceneBuilder = new PlumberGameSceneBuilder (boardSize, boardSize);
		if (DailyPuzzleLevelData!=null) {
			
			SceneBuilder.DailyPuzzleLevelData = DailyPuzzleLevelData;
			SceneBuilder.DailyPuzzlePassedAction = DailyPuzzlePassed;
		}
		SceneBuilder.GuideView = this;
	
		SceneBuilder.BuildBlcoks ();

		SceneBuilder.BuildScene ();
	}

	public void CloseView(){
		// The layer must match the one this view was shown on.
		WindowManagerV2.CloseView ((int)WindowLayerV2.Window);
	}
}

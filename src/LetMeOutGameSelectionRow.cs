/*
 * Maps a list of game models onto a fixed set of tile items: the first models.Count tiles are
 * shown and rendered with this row's chapter, stage and GameSelection, and the rest are hidden.
 * ShowInitEffect plays the animation component found on the same object in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LetMeOutGameSelectionRow : MonoBehaviour
{
	[SerializeField]
	private List<LetMeOutGameSelectionItem> items;
	private GameSelectionItemAnimation m_Animation;

    [HideInInspector]
    public LetMeOutGameSelectionRow FirstVisibleRowAfterViewAppear;


    public GameSelectionController GameSelection;

    public List<LetMeOutGameSelectionItem> GameSelectionItems
    {
        get
        {
            return items;
        }
    }

    void Awake()
    {
        m_Animation = GetComponent<GameSelectionItemAnimation>();
    }

	public void RenderRow(int chapter, int stage, List<LetMeOutGameItemModel> models)
    {
		int count = models.Count;		
		
		// Models beyond the number of tiles are not shown; for example, 5 tiles with 3 models
		// hides tiles 3 and 4.
		for (int i = 0; i < items.Count; i++)
        {
			LetMeOutGameSelectionItem itemUI = items [i];
			if (i < count)
            {
				itemUI.gameObject.SetActive (true);
				LetMeOutGameItemModel model = models [i];
                // Assigned before RenderItem because RenderItem reads GameSelection.
                itemUI.GameSelection = this.GameSelection;
				itemUI.RenderItem (chapter, stage, model.gameIndex, model.stars, model.state);
			} else {
				itemUI.gameObject.SetActive (false);
			}
		}
    }

    public void ShowInitEffect()
    {
        m_Animation.PlayItemAnimation();
    }
}

public class LetMeOutGameItemModel
{
    public int gameIndex;
    public int stars;
    public GameCompleteState state;
}

/*
 * Sets the label of the next button and re-enables it for clicks; a level label shows the index
 * plus one, e.g. index 4 as "Lv. 5".
 */
using UnityEngine;
using UnityEngine.UI;
public class SlideCarNextButton : MonoBehaviour {
    public bool isDailyPuzzle = false;
	public int NextGameIndex;
    public int CurProgress = 0;
    [SerializeField]
    Text text;
    public int CurrentGameIndex
{
set
{
       text.text = "Lv. " + (value + 1).ToString();
}
}

    public void updatebuttontext()
    {
        if (isDailyPuzzle)
        {
            // A daily puzzle shows "HOME" once progress is exactly 3, and "NEXT" otherwise.
            if (CurProgress == 3)
            {
                text.text = "HOME";
            }
            else
            {
                text.text = "NEXT";
            }
        }
        else
        {
            text.text = "Lv. " + (NextGameIndex + 1).ToString();
        }
        GetComponent<Button>().interactable = true;
        GetComponent<Image>().raycastTarget = true;

    }

    public void startanimation()
    {
       GetComponent<Animator>().enabled = true;


    }
}

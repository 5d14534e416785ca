/*
 * Sets the clearance next-button label and re-enables the button. A daily puzzle shows HOME or
 * NEXT based on its progress, while other play shows OPEN or a one-based level from chest
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyPuzzleClearanceViewNextBtn : MonoBehaviour
{
    public bool isDailyPuzzle;
    public int NextGameIndex;
    public int CurProgress;
    [SerializeField] Text text;

    public int CurrentGameIndex
    {
        set {
            text.text = "Lv. " + (value + 1).ToString();
        }
    }

    public void updatebuttontext()
    {
        if (isDailyPuzzle)
        {
            // Only exactly 3 shows HOME. Any other progress, including values above 3, shows NEXT.
            if (CurProgress == 3)
            {
                text.text = "HOME";
            }
            else
            {
                text.text = "NEXT";
            }
        }
        else {
            if (Singleton<OpenChestManager>.Instance.CurrentOpenChestProgress >= 1)
            {
                text.text = "OPEN";
            }
            else
            {
                text.text = "Lv. " + (NextGameIndex + 1).ToString();
            }
        }
        
        this.GetComponent<Button>().interactable = true;
        this.GetComponent<Image>().raycastTarget = true;
    }

    public void startanimation()
    {
        this.GetComponent<Animator>().enabled = true;
    }
}

/*
 * Shows the level-complete button counting up from the previous level to the reached one: Start
 * sets the label to level - 1 and locks the button, and a coroutine later enables its Animator,
 * swaps the label to the current level, unlocks clicks, then loops a shine sweep; clicking closes
 * the view.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TestPassView : MonoBehaviour
{
    [SerializeField]
    private Button nextGameBtn;

    // Start is called before the first frame update
    void Start()
    {
        nextGameBtn.onClick.AddListener(onNextGameClicked);

        int levelIndex = Singleton<PlumberGame.PlumberGameManager>.Instance.curlevel.level;
        // For curlevel.level 5 the button first reads Lv. 4; the coroutine receives gameIndex + 1
        // and later shows Lv. 5.
        int gameIndex = levelIndex - 1;

        nextGameBtn.transform.Find("txtContainer/Text").GetComponent<Text>().text = "Lv. " + gameIndex.ToString();
        nextGameBtn.transform.Find("txtContainer/Text").GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
        nextGameBtn.transform.Find("txtContainer/Image").gameObject.SetActive(false);
        nextGameBtn.GetComponent<Animator>().enabled = false;

        nextGameBtn.interactable = false;
        nextGameBtn.GetComponent<Image>().raycastTarget = false;

        // A zero-duration tween places the grating at its sweep start, x = -130.
        nextGameBtn.transform.Find("gratingImg").DOLocalMoveX(-130f, 0f);

        StartCoroutine(NextGameButtonAnimation(gameIndex + 1));
    }

    IEnumerator NextGameButtonAnimation(int gameIndex)
	{
        yield return new WaitForSeconds(1.45f);
        nextGameBtn.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        nextGameBtn.transform.Find("txtContainer/Text").GetComponent<Text>().text = "Lv. " + gameIndex.ToString();
        nextGameBtn.transform.Find("txtContainer/Text").GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
        nextGameBtn.transform.Find("txtContainer/Image").gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        nextGameBtn.interactable = true;
        nextGameBtn.GetComponent<Image>().raycastTarget = true;

        // Each cycle lasts 2 s: a 0.667 s sweep to x = 140, an instant jump back, then a 1.333 s
        // pause.
        while(true)
		{
			nextGameBtn.transform.Find("gratingImg").DOLocalMoveX(140f, 0.6666667f);
			yield return new WaitForSeconds(0.6666667f);
			nextGameBtn.transform.Find("gratingImg").DOLocalMoveX(-130f, 0f);
			yield return new WaitForSeconds(1.3333334f);
		}
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    private void onNextGameClicked()
	{
        WindowManagerV2.CloseView(WindowID_V2.TestPassLevel);
    }
}

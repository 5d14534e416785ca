using UnityEngine;
using UnityEngine.UI;

namespace SlideCarGame
{
    public class SCGameSuccessView : MonoBehaviour
    {
        [SerializeField]
        private Button nextGameBtn;


        // Start is called before the first frame update
        void Start()
        {
            nextGameBtn.onClick.AddListener(onNextGameClicked);
        }

        // Update is called once per frame
        void Update()
        {
        
        }

        private void onNextGameClicked()
        {
            // The success view is closed before the next round is initialised.
            WindowManagerV2.CloseView(WindowForm.SlideCarMenuSuccessView);
            GameObject SlideCarGamingView = GameObject.Find("SlideCarGamingView");
            // Looks the gaming view up by exact object name; if it isn't active in the scene, Find
            // returns null and this line throws.
            SlideCarGamingView.transform.GetComponent<SCGamingView>().InitGame();
        }
    }
}

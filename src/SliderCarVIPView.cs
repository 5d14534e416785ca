/*
 * VIP window that wires a close button and a try-for-free button in Start; close calls
 * WindowManagerV2.CloseView.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderCarVIPView : WindowManagerV2
{
    [SerializeField] private Button closeBtn;
    [SerializeField] private Button tryForFreeBtn;
    // Start is called before the first frame update
    void Start()
    {
        closeBtn.onClick.AddListener(onClickCloseBtn);
        tryForFreeBtn.onClick.AddListener(onClickTryForFreeBtn);
    }

    private void onClickCloseBtn()
    {
        WindowManagerV2.CloseView();
    }

    private void onClickTryForFreeBtn()
    {
    }
    
    
}

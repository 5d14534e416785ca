/*
 * Loading popup with an endlessly spinning icon. ShowLoading opens it through WindowManagerV2 and
 * stores the display time before Start reads it. A positive time closes the popup after that many
 * seconds, while zero leaves it open until DismissLoading is called.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class LetMeOutLoadingAlert : MonoBehaviour
{
    [SerializeField]
    private Transform m_Loading;

    private float m_DisplayTime;

    public static void ShowLoading(float displayTime = 0)
    {
        GameObject ob = WindowManagerV2.ShowPopUpView("LetMeOutLoadingAlert");
        LetMeOutLoadingAlert loadingAlert = ob.GetComponent<LetMeOutLoadingAlert>();
        loadingAlert.m_DisplayTime = displayTime;
    }

    public static void DismissLoading()
    {
        WindowManagerV2.CloseView();
    }

    // Use this for initialization
    void Start()
    {
        // One full turn per second at constant speed; FastBeyond360 makes the -360 target a real
        // spin instead of no motion.
        m_Loading.DOLocalRotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        if (m_DisplayTime > 0)
        {
            StartCoroutine(StopAnimationDelay());
        }
    }

    IEnumerator StopAnimationDelay()
    {
        yield return new WaitForSeconds(m_DisplayTime);
        DismissLoading();
    }
}

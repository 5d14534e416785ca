using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coin counter put into a view. It follows the player's coins while ShouldUpdateCoinValueAuto
/// is on; a click passes the view's source string to CoinIconClickAction.
/// </summary>
public class CoinIconView : MonoBehaviour
{
    private const float sIncreaseDuration = 0.5f;

    public static GameObject CoinIconViewPrefab;
    public static Action<string> CoinIconClickAction;

    [SerializeField] private Text m_CoinText;
    [SerializeField] private Button m_Button;
    [SerializeField] private Image m_Background;

    private string m_FromInfo = string.Empty;
    private int m_ShownCoins;
    private Coroutine m_Increase;

    public bool CoinIconClickable { get; set; }
    public bool ShouldUpdateCoinValueAuto { get; set; }

    /// <summary>
    /// Puts a new coin icon under parent; a background sprite, when given, replaces the icon's own.
    /// </summary>
    public static CoinIconView PlaceCoinIconInView(Transform parent, string fromInfo = "", Sprite background = null)
    {
        GameObject ob = Instantiate(CoinIconViewPrefab, parent);
        ob.name = CoinIconViewPrefab.name;
        CoinIconView view = ob.GetComponent<CoinIconView>();
        view.m_FromInfo = fromInfo;
        if (background != null)
        {
            view.m_Background.sprite = background;
        }
        return view;
    }

    void Awake()
    {
        CoinIconClickable = true;
        ShouldUpdateCoinValueAuto = true;
        m_Button.onClick.AddListener(OnClickCoinIcon);
        ShowCoins(InstanceHolder.CoinManager.Coins);
    }

    void Update()
    {
        if (ShouldUpdateCoinValueAuto && m_Increase == null && m_ShownCoins != InstanceHolder.CoinManager.Coins)
        {
            ShowCoins(InstanceHolder.CoinManager.Coins);
        }
    }

    /// <summary>
    /// Counts the shown value up (or down) to newTotal over half a second.
    /// </summary>
    public void IncreaseCoinValueWithAnimation(int newTotal)
    {
        if (m_Increase != null)
        {
            StopCoroutine(m_Increase);
        }
        m_Increase = StartCoroutine(Increase(m_ShownCoins, newTotal));
    }

    private IEnumerator Increase(int from, int to)
    {
        float elapsed = 0f;
        while (elapsed < sIncreaseDuration)
        {
            yield return null;
            elapsed += Time.deltaTime;
            ShowCoins(from + (int)((to - from) * Mathf.Min(1f, elapsed / sIncreaseDuration)));
        }
        ShowCoins(to);
        m_Increase = null;
    }

    private void ShowCoins(int coins)
    {
        m_ShownCoins = coins;
        m_CoinText.text = coins.ToString();
    }

    private void OnClickCoinIcon()
    {
        if (CoinIconClickable && CoinIconClickAction != null)
        {
            CoinIconClickAction(m_FromInfo);
        }
    }
}

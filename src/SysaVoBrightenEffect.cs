/*
 * Makes an Image pulse by animating its material's _Brightness shader value. DOTween tweens a
 * plain float field, and Update copies that field into the material each frame. The sequence waits
 * preTime, then runs animationCount pulses that rise to brightnessTo in 0.4 s and fall back to
 * brightnessFrom in 0.2 s. It then waits postTime and repeats without end until OnDestroy kills
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Image))]
public class SysaVoBrightenEffect : MonoBehaviour
{
    private Image image;
    private Material imageMat;

    [SerializeField]
    private float brightnessFrom;
    [SerializeField]
    private float brightnessTo;
    [SerializeField]
    private float preTime;
    [SerializeField]
    private float animationCount;
    [SerializeField]
    private float postTime;

    private float currentBrightness;
    private Sequence mySequence;

    // Use this for initialization
    void Start()
    {
        currentBrightness = brightnessFrom;
        image = GetComponent<Image>();
        imageMat = image.material;
        // Sets the start value before the first tween, so no frame shows an older brightness.
        imageMat.SetFloat("_Brightness", currentBrightness);

        startTweenBrightValue();
    }

    void startTweenBrightValue()
    {
        mySequence = DOTween.Sequence();

        mySequence.AppendInterval(preTime);

        // animationCount is a float, so a fractional value rounds up: 2.5 gives three pulses (i =
        // 0, 1, 2), and 0 leaves only the two intervals.
        for (int i = 0; i < animationCount; i++)
        {
            mySequence.Append(DOTween.To(() => currentBrightness, x => currentBrightness = x, brightnessTo, 0.40f).SetEase(Ease.OutQuart));
            mySequence.Append(DOTween.To(() => currentBrightness, x => currentBrightness = x, brightnessFrom, 0.2f).SetEase(Ease.Linear));
        }

        mySequence.AppendInterval(postTime);
        mySequence.SetLoops(-1);
    }

    // The endless sequence would outlive the object; Start may not have run, so it can be null.
    void OnDestroy()
    {
        if (mySequence != null)
        {
            mySequence.Kill();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (imageMat != null)
        {
            // The tweens write only currentBrightness, so this copy is what makes them visible.
            imageMat.SetFloat("_Brightness", currentBrightness);
        }
    }
}

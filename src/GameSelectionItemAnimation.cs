/*
 * Base MonoBehaviour that lets selection views start any item entrance animation through one call.
 */
using UnityEngine;
using DG.Tweening;

public abstract class GameSelectionItemAnimation : MonoBehaviour
{
    public abstract void PlayItemAnimation();
}

using System;
using DG.Tweening;
using UnityEngine;

namespace PlumberGame
{
    /// <summary>
    /// The car that sits on a source and drives the water's path once the level is passed.
    /// </summary>
    public class PlumberGameCar : MonoBehaviour
    {
        /// <summary>
        /// Drives through the waypoints at a steady pace, after the delay, then calls onComplete.
        /// </summary>
        public void DoMove(Vector3[] waypoints, float delay, Action onComplete)
        {
            transform.DOPath(waypoints, 0.1f * waypoints.Length, PathType.Linear, PathMode.TopDown2D, 5, Color.red).SetDelay(delay).SetLookAt(0.01f, Vector3.forward, Vector3.right).SetEase(Ease.Linear).OnComplete(() =>
            {
                onComplete();
            });
        }
    }
}

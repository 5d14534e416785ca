/*
 * Loops a hand-keyed idle wobble on this object's local rotation. StartShake builds twelve target
 * rotations, each with its z angle offset by the given base angle, and starts a coroutine that
 * tweens to each target with DOTween, waits that step's duration, then moves on, repeating until
 * StopShake stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SlideCarGame
{
	public class SCCarIdleMovement : MonoBehaviour
	{
		/// <summary>
		/// Seconds per keyframe, paired by index with keyRotationList, so both lists must keep the
		/// same length; one full pass adds up to 2 seconds.
		/// </summary>
		private List<float> durationList = new List<float>(){0.18333334f, 0.16666667f, 0.25f, 0.083333336f, 0.13333334f, 0.11666667f, 0.06666667f, 0.11666667f, 0.13333334f, 0.11666667f, 0.06666667f, 0.56666666f};

        List<Vector3> keyRotationList;
		private Coroutine mShakeEnumerator;

		public void StartShake(float zOriginRotation)
		{
            keyRotationList = new List<Vector3>(){new Vector3(10f, -3f, 3f + zOriginRotation), new Vector3(0f, 0f, -2f + zOriginRotation), new Vector3(0f, 0f, zOriginRotation), new Vector3(8, -2, 4 + zOriginRotation), new Vector3(0, 0, -1 + zOriginRotation), new Vector3(5, -1, 3 + zOriginRotation), new Vector3(0, 0, zOriginRotation), new Vector3(8, -2, 3 + zOriginRotation), new Vector3(0, 0, -1 + zOriginRotation), new Vector3(5, -1, 3 + zOriginRotation), new Vector3(0, 0, zOriginRotation), new Vector3(0, 0, zOriginRotation)};
			mShakeEnumerator = StartCoroutine(CarShakeAnimation());
		}

		public void StopShake()
		{
			// Stopping the coroutine does not kill a tween already running, so the object finishes
			// its current step and stays at that rotation.
			StopCoroutine(mShakeEnumerator);
		}

		IEnumerator CarShakeAnimation()
		{
			while(true)
			{
				for(int i = 0; i < keyRotationList.Count; ++i)
				{
					Vector3 clockwiseRotation = keyRotationList[i];
					float duration = durationList[i];
					ShortcutExtensions.DOLocalRotate(transform, clockwiseRotation, duration, RotateMode.Fast);
					yield return new WaitForSeconds(duration);
				}
			}
		}
	}
}

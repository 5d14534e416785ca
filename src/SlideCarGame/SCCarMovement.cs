/*
 * Drives a car's Spine animation so its frame follows the car's position and heading on a grid of
 * pipe cells. SetIdleStatus parks the clip, frozen, at the pose for a single cell.
 * StartMovementAnimation turns flat cell indices into grid coordinates, BuildMovementModels turns
 * that path into one step per cell with a start phase, end phase and duration, and the
 * ExecuteAnimations coroutine plays the steps in order. Each step restarts the clip at the start
 * phase's remapped time and sets its speed so it reaches the end phase's time as the step's wait
 * ends. The grid is read through the SCGamingManager singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

namespace SlideCarGame
{
	/// <summary>
	/// One step of a car's move: the phase the clip starts from, the phase it should reach, and the
	/// seconds the step lasts.
	/// </summary>
	public class SCCarMovementModel
	{
		public SCCarMovementPhase CurrentPhase;
		public SCCarMovementPhase NextPhase;
		public float Duration;
	}

	public class SCCarMovement : MonoBehaviour
	{
		/// <summary>
		/// The clip is split into four equal phase spans; phase value p starts at p / 4 of the
		/// clip, so phase 2 is its midpoint.
		/// </summary>
		private static int s_MovementPhaseCount = 4;

		[SerializeField]
		private SkeletonDataAsset m_DataAsset;
		[SerializeField]
		private SkeletonGraphic m_Graphic;
		private Spine.Animation m_Animation;
		private TrackEntry m_TrackEntry;

		/// <summary>
		/// Replaced in Awake by the graphic's scene scale; SetIdleStatus always scales from this
		/// base, so repeated calls do not compound.
		/// </summary>
		private Vector3 m_OriginScale = 1.17f * Vector3.one;
		private Vector2 m_OriginPosition = new Vector2(-160, -60f);
		private float m_AnimationDuration = 0.667f;
		/// <summary>
		/// Mean seconds per path cell: a path of n cells takes 0.25 * n seconds in total.
		/// </summary>
		private float m_DurationForPhase = 0.25f;
	
		/// <summary>
		/// Share of the clip actually used: track times are squeezed into its middle 70 percent by
		/// RemapTrackTime.
		/// </summary>
		private float m_RemapScale = 0.7f;
		private List<SCCarMovementModel> m_Movements = new List<SCCarMovementModel>();

        void Awake()
        {
			m_OriginScale = m_Graphic.transform.localScale;
        }

		void Start()
		{
			m_Graphic.enabled = true;
			m_Graphic.timeScale = 1f;
			m_Graphic.unscaledTime = false;

			// Only the first animation in the skeleton data is kept; PlayAnimation plays it and
			// ExecuteAnimations reads its length.
			foreach (Spine.Animation ani in m_Graphic.SkeletonData.Animations)
			{
				m_Animation = ani;
				break;
			}
		}

		public void SetIdleStatus(SCCubeModel cubeModel)
		{
			// Ratio of the container's width to the graphic's width, used to fit the graphic's
			// scale and offset to the cell size.
			float scaleRatio = transform.GetComponent<RectTransform>().sizeDelta.x / m_Graphic.GetComponent<RectTransform>().sizeDelta.x;			
			m_Graphic.transform.localScale = m_OriginScale * scaleRatio;
			m_Graphic.transform.localPosition = m_OriginPosition * scaleRatio;
			
			Vector2 originPosition = new Vector2(cubeModel.xIndex, cubeModel.yIndex);
			int matrix = Singleton<SCGamingManager>.Instance.mHeightNum;
			int maxMovementPhase = Mathf.CeilToInt(matrix * 0.5f);
			// Vector2.zero stands as the next node, so only start and finish pipes get their
			// heading from their type alone; all other cubes compare their cell with (0, 0).
			SCCarMovementPhase phase = this.GetCurrentPhase(originPosition, Vector2.zero, maxMovementPhase, matrix);
			m_Graphic.AnimationState.ClearTrack(0);
            int phaseIndex = (int)phase;
			// Example with phase 1: 1 / 4 * 0.667 = 0.16675 s, which RemapTrackTime moves to about
			// 0.2168 s.
			float tempPhaseDuration = phaseIndex * 1f / s_MovementPhaseCount * m_AnimationDuration;
			m_TrackEntry = m_Graphic.AnimationState.SetAnimation(0, "clockwise", false);
			m_TrackEntry.TrackTime = this.RemapTrackTime(tempPhaseDuration);
			// Time scale zero freezes the track at that pose, and Update(0) applies it to the
			// skeleton at once.
			m_TrackEntry.TimeScale = 0f;
			m_Graphic.Update(0);
		}

		/// <summary>
		/// Maps a time on the full clip linearly into its middle m_RemapScale share. With 0.667 s
		/// and 0.7, beginTime is 0.10005 and endTime 0.56695; 0 maps to 0.10005, the midpoint
		/// 0.3335 stays put and 0.667 maps to 0.56695. Both branches have slope 0.7, so the two
		/// halves form one straight line.
		/// </summary>
		private float RemapTrackTime(float startTime)
		{
			float rtn = 0f;
			float beginTime = m_AnimationDuration * (1 - m_RemapScale) * 0.5f;
			float endTime = m_AnimationDuration - beginTime;

			float middlePoint = m_AnimationDuration * 0.5f;
			if(startTime <= middlePoint)
			{
				rtn = beginTime + (middlePoint - beginTime) / middlePoint * startTime;
			}
			else
			{
				rtn = middlePoint + (endTime - middlePoint) / middlePoint * (startTime - middlePoint);
			}
			return rtn;
		}
		public void StartMovementAnimation(List<int> path)
		{
			List<Vector2> list = new List<Vector2>();
            foreach (int i in path)
			{
				// Cell indices are row-major: with a width of 5, index 12 becomes (2, 2).
				int x = i % Singleton<SCGamingManager>.Instance.mWidthNum;
				int y = i / Singleton<SCGamingManager>.Instance.mWidthNum;
                list.Add(new Vector2(x, y));
			}
			this.BuildMovementModels(list);
			this.StartCoroutine(this.ExecuteAnimations());
		}

		IEnumerator ExecuteAnimations()
		{
			// Each step restarts the clip for its model and then waits that model's duration;
			// after the last step the track is frozen so the car holds its final pose.
			int index = 0;
			float durationForPhase = m_DurationForPhase;
			float durationForAnimation = m_Animation.Duration;
			while(index < m_Movements.Count)
			{
				SCCarMovementModel model = m_Movements[index];
				durationForPhase = model.Duration;
				this.PlayAnimation(model, durationForPhase, durationForAnimation);
				yield return new WaitForSeconds(durationForPhase);
				index++;
			}
			m_TrackEntry.TimeScale = 0f;
		}

		private void PlayAnimation(SCCarMovementModel model, float durationForPhase, float durationForAnimation)
		{
			// Freezes the outgoing entry before the track is cleared and a fresh entry is set.
			if(m_TrackEntry != null)
			{
				m_TrackEntry.TimeScale = 0f;
			}
			
            m_Graphic.AnimationState.ClearTrack(0);
			int moveCount = (int)model.NextPhase - (int)model.CurrentPhase;
			// moveCount phase spans cover moveCount / 4 * length * 0.7 seconds of remapped clip,
			// and dividing by the step's seconds gives the play speed. Example: one phase, a 0.667
			// s clip and a 0.25 s step give 0.1167 / 0.25, about 0.467. Equal phases give speed
			// zero, so the pose holds for the whole step.
			float moveDuration = (1f * moveCount / s_MovementPhaseCount * durationForAnimation) * m_RemapScale;
			float timeScale = moveDuration / durationForPhase;
			float tempPhaseDuration = (int)model.CurrentPhase * 1f / s_MovementPhaseCount * durationForAnimation;
			m_TrackEntry = m_Graphic.AnimationState.SetAnimation(0, m_Animation, false);
			m_TrackEntry.TimeScale = timeScale;
			m_TrackEntry.TrackTime = this.RemapTrackTime(tempPhaseDuration);
			m_Graphic.Update(0);
		}

		public void EndMovementAnimation()
		{
			m_Graphic.AnimationState.ClearTrack(0);
		}

		/// <summary>
		/// Builds one model per path cell. The first and last models hold a single phase from their
		/// own cell; each middle model starts from the previous model's end phase, a straight cell
		/// keeps it and any other cell takes the phase of its heading toward the next cell.
		/// Durations split 0.25 * path.Count seconds by road length: for Start, Straight, Curve and
		/// End cells (0.5, 1, about 0.785, 0.5, total 2.785), the 1 s total gives the straight cell
		/// about 0.359 s. A one-cell path still yields two models.
		/// </summary>
		void BuildMovementModels(List<Vector2> path)
		{
			m_Movements.Clear();
			int matrix = Singleton<SCGamingManager>.Instance.mHeightNum;
			int maxMovementPhase = Mathf.CeilToInt(matrix * 0.5f);
			float pathDistance = this.GetCubeRoadPathUnitDistance(path);
			float moveDuration = m_DurationForPhase * path.Count;
			SCCarMovementModel model = new SCCarMovementModel();

			// Passing the cell as its own next node leaves the heading to the cube type; a plain
			// horizontal pipe then reads as heading 0, and any other non-start cube as heading 90.
			model.CurrentPhase = this.GetCurrentPhase(path[0], path[0], maxMovementPhase, matrix);
			model.NextPhase = model.CurrentPhase;
			model.Duration = this.GetAnimationClipDuration(pathDistance, moveDuration, path[0]);
			m_Movements.Add(model);
			for(int i = 1; i <= path.Count - 2; ++i)
			{
				SCCarMovementModel tempModel = new SCCarMovementModel();
				Vector2 curNode = path[i];
				Vector2 nextNode = path[i + 1];
				// m_Movements[i - 1] is the previous cell's model because model index matches path
				// index.
				tempModel.CurrentPhase = m_Movements[i - 1].NextPhase;
				tempModel.NextPhase = this.IsStraightawayMovement(curNode) ? tempModel.CurrentPhase : this.GetCurrentPhase(curNode, nextNode, maxMovementPhase, matrix);
				tempModel.Duration = this.GetAnimationClipDuration(pathDistance, moveDuration, curNode);
				m_Movements.Add(tempModel);
			}

			SCCarMovementModel lastModel = new SCCarMovementModel();
			lastModel.CurrentPhase = this.GetCurrentPhase(path[path.Count - 1], path[path.Count - 1], maxMovementPhase, matrix);
			lastModel.NextPhase = lastModel.CurrentPhase;
			lastModel.Duration = this.GetAnimationClipDuration(pathDistance, moveDuration, path[path.Count - 1]);
			m_Movements.Add(lastModel);
        }

		private bool IsStraightawayMovement(Vector2 node)
		{
			SCCubeModel cubeModel = Singleton<SCGamingManager>.Instance.GetCubeModelAtAxis((int)node.x, (int)node.y);
			return this.IsHorizontalMovement(cubeModel) || this.IsVerticalMovement(cubeModel);
		}

		private bool IsHorizontalMovement(SCCubeModel cubeModel)
		{
			return cubeModel.CubeType == SCCubeType.MovablePipeH || 
				   cubeModel.CubeType == SCCubeType.FixedPipeH || 
				   cubeModel.CubeType == SCCubeType.StartPipeLeft || 
				   cubeModel.CubeType == SCCubeType.StartPipeRight || 
				   cubeModel.CubeType == SCCubeType.FinishPipeLeft || 
				   cubeModel.CubeType == SCCubeType.FinishPipeRight;
		}

		private bool IsVerticalMovement(SCCubeModel cubeModel)
		{
			return cubeModel.CubeType == SCCubeType.MovablePipeV || 
				   cubeModel.CubeType == SCCubeType.FixedPipeV || 
				   cubeModel.CubeType == SCCubeType.StartPipeTop ||
				   cubeModel.CubeType == SCCubeType.StartPipeBottom||
				   cubeModel.CubeType == SCCubeType.FinishPipeTop || 
				   cubeModel.CubeType == SCCubeType.FinishPipeBottom;
		}

		/// <summary>
		/// Picks a heading of 0, 90, 180 or 270 degrees for the car in currentNode: start and
		/// finish pipes fix it by type, other pipes and cubes derive it from the step to nextNode,
		/// and a cube that is not a straight pipe counts as vertical when both cells share a
		/// column. The row is used for horizontal headings and the column for vertical ones.
		/// </summary>
		private SCCarMovementPhase GetCurrentPhase(Vector2 currentNode, Vector2 nextNode, int maxMovementPhase, int matrix)
		{
			SCCubeModel cubeModel = Singleton<SCGamingManager>.Instance.GetCubeModelAtAxis((int)currentNode.x, (int)currentNode.y);
			SCCubeModel targetCubeModel = Singleton<SCGamingManager>.Instance.GetCubeModelAtAxis((int)nextNode.x, (int)nextNode.y);
			float carRotation = 0f;
			if(this.IsHorizontalMovement(cubeModel))
			{
				if(cubeModel.CubeType == SCCubeType.StartPipeLeft || cubeModel.CubeType == SCCubeType.FinishPipeRight)
				{
					carRotation = 0;
				}
				else if(cubeModel.CubeType == SCCubeType.StartPipeRight || cubeModel.CubeType == SCCubeType.FinishPipeLeft)
				{
					carRotation = 180;
				}
				else
				{
					carRotation = currentNode.x >= nextNode.x ? 0 : 180;
				}
				return this.CalculatePhase(SCCarMovementDirection.Horizontal, currentNode.y, carRotation, maxMovementPhase, matrix);
			}
			else if(this.IsVerticalMovement(cubeModel))
			{
				if(cubeModel.CubeType == SCCubeType.StartPipeBottom || cubeModel.CubeType == SCCubeType.FinishPipeTop)
				{
					carRotation = 90;
				}
				else if(cubeModel.CubeType == SCCubeType.StartPipeTop || cubeModel.CubeType == SCCubeType.FinishPipeBottom)
				{
					carRotation = 270;
				}
				else
				{
					carRotation = nextNode.y >= currentNode.y ? 90 : 270;;
				}
				return this.CalculatePhase(SCCarMovementDirection.Vertical, currentNode.x, carRotation, maxMovementPhase, matrix);
			}
			else
			{
				if(currentNode.x == nextNode.x)
				{
					carRotation =  nextNode.y >= currentNode.y ? 90 : 270;
					return this.CalculatePhase(SCCarMovementDirection.Vertical, currentNode.x, carRotation, maxMovementPhase, matrix);
				}
				else
				{
					carRotation = currentNode.x >= nextNode.x ? 0 : 180;
					return this.CalculatePhase(SCCarMovementDirection.Horizontal, currentNode.y, carRotation, maxMovementPhase, matrix);
				}
			}
		}

		/// <summary>
		/// Headings 180 and 270 mirror the coordinate as matrix - 1 - point, so with 6 rows row 1
		/// is counted as 4.
		/// </summary>
		private SCCarMovementPhase CalculatePhase(SCCarMovementDirection direction, float calculatePoint, float carRotation, int maxMovementPhase, int matrix)
		{
            SCCarMovementPhase phase = SCCarMovementPhase.Phase1FullSideViewBottom;
			if(direction == SCCarMovementDirection.Horizontal)
			{
				if(carRotation == 0)
				{
					phase = this.GetPhase(calculatePoint, maxMovementPhase, matrix);
				}
				else
				{
					calculatePoint = matrix - 1 - calculatePoint;
					phase = this.GetPhase(calculatePoint, maxMovementPhase, matrix);
				}
			}
			else
			{
				if(carRotation == 90)
				{
					phase = this.GetPhase(calculatePoint, maxMovementPhase, matrix);
				}
				else
				{
					calculatePoint = matrix - 1 - calculatePoint;
					phase = this.GetPhase(calculatePoint, maxMovementPhase, matrix);
				}
			}
			return phase;
		}

		/// <summary>
		/// Values below ceil(matrix / 2) map straight to that phase; the rest are counted back from
		/// 4 by their distance to the far edge. With 6 rows (half 3): 0, 1, 2 give 0, 1, 2, then 3
		/// gives 4 - 2 = 2, 4 gives 3 and 5 gives 4.
		/// </summary>
		private SCCarMovementPhase GetPhase(float calculatePoint, int maxMovementPhase, int matrix)
		{
			SCCarMovementPhase phase = SCCarMovementPhase.Phase1FullSideViewBottom;
			if(calculatePoint < maxMovementPhase)
			{
				phase = (SCCarMovementPhase)calculatePoint;
			}
			else
			{
				phase = (SCCarMovementPhase)(s_MovementPhaseCount - (matrix - 1 - calculatePoint));
			}
			return phase;
		}

		/// <summary>
		/// A cell's share of the total move time in proportion to its road length; the shares over
		/// a path add up to moveDuration.
		/// </summary>
		private float GetAnimationClipDuration(float pathDistance, float moveDuration, Vector2 node)
		{
			return this.GetCubeRoadUnitDistance(node) / pathDistance * moveDuration;
		}

		private float GetCubeRoadPathUnitDistance(List<Vector2> path)
		{
			float distance = 0f;
			foreach(Vector2 item in path)
			{
				distance += this.GetCubeRoadUnitDistance(item);
			}
			// Keeps the divisor in GetAnimationClipDuration nonzero; since every cell adds at
			// least 0.5, only an empty path sums to zero.
			if(distance == 0f)
			{
				distance = 1f;
			}
			return distance;
		}

		private float GetCubeRoadUnitDistance(Vector2 node)
		{
			SCRoadType type = GetCubeRoadType(node);

            switch(type)
			{
				case SCRoadType.Start:
				{
					return 0.5f;
				}
				case SCRoadType.End:
				{
					return 0.5f;
				}
				case SCRoadType.Straightaway:
				{
					return 1f;
				}
				case SCRoadType.Curve:
				{
					// A curve is a quarter circle of radius half a cell, so its length is 2 * pi *
					// 0.5 / 4.
					return (float)Math.PI * 0.25f;
				}
			}
			// Fallback for road types not handled above.
			return 1f;
		}

		private SCRoadType GetCubeRoadType(Vector2 node)
		{
			// Any cube type not listed below is treated as straight, with length 1.
			SCRoadType type = SCRoadType.Straightaway;
			SCCubeModel cubeModel = Singleton<SCGamingManager>.Instance.GetCubeModelAtAxis((int)node.x, (int)node.y);
			if(cubeModel.CubeType == SCCubeType.StartPipeBottom || cubeModel.CubeType == SCCubeType.StartPipeLeft || cubeModel.CubeType == SCCubeType.StartPipeRight || cubeModel.CubeType == SCCubeType.StartPipeTop)
			{
				type = SCRoadType.Start;
			}
			else if(cubeModel.CubeType == SCCubeType.FinishPipeBottom || cubeModel.CubeType == SCCubeType.FinishPipeLeft || cubeModel.CubeType == SCCubeType.FinishPipeRight || cubeModel.CubeType == SCCubeType.FinishPipeTop)
			{
				type = SCRoadType.End;
			}
			else if(cubeModel.CubeType == SCCubeType.MovablePipeH || cubeModel.CubeType == SCCubeType.FixedPipeH || cubeModel.CubeType == SCCubeType.MovablePipeV || cubeModel.CubeType == SCCubeType.FixedPipeV)
			{
				type = SCRoadType.Straightaway;
			}
			else if(cubeModel.CubeType == SCCubeType.MovablePipeRightTop || cubeModel.CubeType == SCCubeType.FixedPipeRightTop || cubeModel.CubeType == SCCubeType.MovablePipeLeftTop || 
					cubeModel.CubeType == SCCubeType.FixedPipeLeftTop || cubeModel.CubeType == SCCubeType.MovablePipeLeftBottom || cubeModel.CubeType == SCCubeType.FixedPipeLeftBottom ||
					cubeModel.CubeType == SCCubeType.MovablePipeRightBottom || cubeModel.CubeType == SCCubeType.FixedPipeRightBottom)
			{
				type = SCRoadType.Curve;
			}

            return type;
		}
	}
}

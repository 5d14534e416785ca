using UnityEngine;

/// <summary>
/// The guide's dark mask with a hole over the part of the screen the player is led to.
/// </summary>
public class DALTALINGuideMaskView : MonoBehaviour
{
	[SerializeField] private RectTransform m_Hole;

	/// <summary>
	/// Puts the hole over target, sized as target times holeScale.
	/// </summary>
	public void SetTarget(RectTransform target, float holeScale)
	{
		m_Hole.position = target.position;
		m_Hole.sizeDelta = target.sizeDelta * holeScale;
	}
}

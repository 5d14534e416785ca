/*
 * Holds the vertical offsets for the locked-game alert, with separate values for the normal and
 * hidden-coin layouts.
 */
using System;

/// <summary>
/// Serializable lets Unity store these offsets in inspector fields of the component that owns them.
/// </summary>
[Serializable]
public struct LetMeOutGameLockedAlertLayout
{
	public float ContentTextTopOffset;

	public float ConetntTextNormalBottomOffset;

	public float ConetntTextHiddenCoinBottomOffset;

	public float VipButtonNormalBottomOffset;

	public float VipButtonHiddenCoinBottomOffset;
}

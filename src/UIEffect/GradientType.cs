namespace UIEffect
{
	/// <summary>The axis Gradient samples along.</summary>
	public enum GradientType
	{
		Horizontal,
		Vertical
	}

	/// <summary>How Gradient combines its colour with a vertex's own; Override replaces it.</summary>
	public enum Blend
	{
		Override,
		Add,
		Multiply
	}
}

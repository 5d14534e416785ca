namespace UIEffect
{
	/// <summary>The axis Gradient samples along.</summary>
	public enum GradientType
	{
		Horizontal,
		Vertical
	}

	/// <summary>How Gradient combines its colour with a vertex's own.</summary>
	public enum Blend
	{
		Add,
		Multiply
	}
}

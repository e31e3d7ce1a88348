namespace AnimationOrTween
{
	/// <summary>
	/// Animation direction: forward, reverse, or toggle based on current state.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The signed values match the sign of the play direction.
		/// </summary>
		Reverse		= -1,
		Toggle		= 0,
		Forward 	= 1,
	}
}

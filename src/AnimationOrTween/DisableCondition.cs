namespace AnimationOrTween
{
	/// <summary>
	/// What to do when a tween has finished playing in the specified direction.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The signs line up with Direction, so a condition can be compared against a direction.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable		= 0,
		DisableAfterForward	= 1,
	}
}

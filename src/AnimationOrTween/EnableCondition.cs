namespace AnimationOrTween
{
	/// <summary>
	/// What to do if the target tween is disabled.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Values at 0 or above; only EnableThenPlay re-enables the target before playing.
		/// </summary>
		DoNothing		= 0,
		EnableThenPlay	= 1,
	}
}

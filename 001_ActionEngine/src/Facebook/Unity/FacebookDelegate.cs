namespace Facebook.Unity
{
	/// <summary>
	/// Delegate for all facebook responses.
	/// </summary>
	/// <param name='result'>
	/// Result.
	/// </param>
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
}

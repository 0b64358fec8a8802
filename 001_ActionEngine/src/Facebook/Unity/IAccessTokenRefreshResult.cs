namespace Facebook.Unity
{
	/// <summary>
	/// AccessToken is set only when the result has no error.
	/// </summary>
	public interface IAccessTokenRefreshResult : IResult
	{
		/// <summary>
		/// Gets the access token if available and the result doesn't contain any
		/// errors.
		/// </summary>
		AccessToken AccessToken
		{
			get;
		}
  }
}

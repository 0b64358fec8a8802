namespace Facebook.Unity
{
	/// <summary>
	/// Used to communicate with when the hide unity callback is received from iOS.
	/// </summary>
	/// <param name="isUnityShown">Boolean value denoting whether unity is being shown (from login); otherwise, the SDK will display unity.</param>
	public delegate void HideUnityDelegate(bool isUnityShown);
}

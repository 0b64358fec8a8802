/*
 * Holds one phase's outcome: rotations, steps and time against their maxima, plus cookie score,
 * cubes, challenge success and overall score.
 */
using UnityEngine;

public struct PhaseResult
{
	public string name;

	public int phaseIndex;

	public bool success;

	public float totalTime;

	public int rotation;

	public int step;

	public float time;

	public int maxRotation;

	public int maxStep;

	public float maxTime;

	public int cookieScore;

	public int maxCookieScore;

	public int cubes;

	public bool challengeSuccess;

	public float overallScore;

	/// <summary>
	/// Prints four lines. The success, totalTime and time fields are not included.
	/// </summary>
	public override string ToString()
	{
		string str1 = string.Format("name: {0}, phaseIndex: {1}, rotation: {2}, step: {3}", name, phaseIndex, rotation, step);
		string str2 = string.Format("maxRotation: {0}, maxStep: {1}, maxTime: {2}", maxRotation, maxStep, maxTime);
		string str3 = string.Format("cookieScore: {0}, maxCookieScore: {1}, cubes: {2}", cookieScore, maxCookieScore, cubes);
		string str4 = string.Format("challengeSuccess: {0}, overallScore: {1}", challengeSuccess, overallScore);

		return str1 + "\n" + str2 + "\n" + str3 + "\n" + str4;
	}
}

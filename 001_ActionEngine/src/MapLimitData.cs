/*
 * Serializable step, rotation and seconds limits, each defaulting to 15.
 */
using System;

[Serializable]
public sealed class MapLimitData
{
	public int stepLimit = 15;

	public int rotationLimit = 15;

	public int secondsLimit = 15;
}

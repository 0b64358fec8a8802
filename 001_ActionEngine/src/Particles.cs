/*
 * Plays pooled "Dust" particle systems at a position, spreading repeated bursts over seven small
 * offsets.
 */
using UnityEngine;

public static class Particles
{
	private static readonly Vector3[] offsets = new Vector3[]{
		new Vector3(0, 0, 0),
		new Vector3(-0.1f, 0, 0),
		new Vector3(0.1f, 0, 0),
		new Vector3(0, -0.1f, 0),
		new Vector3(0, 0.1f, 0),
		new Vector3(0, 0, -0.1f),
		new Vector3(0, 0, 0.1f),
	};

	public static void MakeDust(Vector3 position, int iteration = 1)
	{
		for (int i = 0; i < iteration; ++i) {
			// Iteration 9 wraps around: i = 7 and 8 reuse offsets 0 and 1.
			var offset = offsets[i % offsets.Length];
			ObjectPoolParticleUtility.PlayParticleSystem("Dust", position + offset, Quaternion.identity);
		}
	}
}

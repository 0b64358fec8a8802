/*
 * Publishes the graySpread field every LateUpdate as the global shader float _GraySpread; the most
 * recently awakened instance is exposed through Instance.
 */
using UnityEngine;

public class GraySpreadController : MonoBehaviour
{
	public static GraySpreadController Instance { get; private set; }

	public float graySpread = 0f;

	int graySpreadId_;

	void Awake()
	{
		Instance = this;
		graySpreadId_ = Shader.PropertyToID("_GraySpread");
	}

	void LateUpdate()
	{
		Shader.SetGlobalFloat(graySpreadId_, graySpread);
	}
}

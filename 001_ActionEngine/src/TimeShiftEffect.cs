/*
 * Full-screen image effect whose strength is the material's _Mix value. Setting Mix to 0 disables
 * the component, which stops OnRenderImage. SetActive tweens Mix to 0.9 or 0 over 0.5 s and
 * replaces any running tween. While enabled, each render passes unscaled time and a filter radius
 * that is re-rolled at random intervals.
 */
using UnityEngine;
using DG.Tweening;

public class TimeShiftEffect : MonoBehaviour
{
	public static TimeShiftEffect instance;

	public Material material;
	Material mat_;

	void Awake ()
	{
		instance = this;
		mat_ = new Material (material);
		Mix = 0;

		filterRadiusId_ = Shader.PropertyToID("filterRadius");
		timeId_ = Shader.PropertyToID("time");
	}

	void OnDestroy()
	{
		DestroyImmediate(mat_);
	}
	
	public float Mix
	{
		get { return mat_.GetFloat("_Mix"); }
		set 
		{
			if(value == 0)
			{
				enabled = false;
				return;
			}

			enabled = true;
			mat_.SetFloat("_Mix", value); 
		}
	}

	Tween oldTween_;
	public void SetActive(bool active)
	{
		TweenEx.KillIfExists(oldTween_);
		var dest = active ? 0.9f : 0;
		 
		oldTween_
		= DOTween.To(() => Mix, x => Mix = x, dest, 0.5f)
		.OnKill(()=>oldTween_ = null);
	}

	public float flickerTime = 0.2f;

	int filterRadiusId_;
	int timeId_;

	float flicker_;
	void OnRenderImage (RenderTexture src, RenderTexture dest)
	{
		// Unscaled time keeps the flicker running when the time scale is 0.
		flicker_ += Time.unscaledDeltaTime;
		if (flicker_ > flickerTime)
		{
			mat_.SetFloat(filterRadiusId_, Random.Range(-1, 1.0f));
			// A random start makes the next re-roll come 0 to flickerTime seconds later: with 0.2
			// and a roll of 0.5, flicker_ becomes 0.1, so about 0.1 s.
			flicker_ = Random.value * flickerTime;
		}
		
		mat_.SetFloat(timeId_, Time.unscaledTime);

		Graphics.Blit(src, dest, mat_);
	}
}

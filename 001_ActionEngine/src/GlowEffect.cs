/*
 * Adds a glow to the camera's image. Each frame a hidden child camera copies the attached camera's
 * settings and re-renders the scene with a replacement shader into a downsampled texture. That
 * texture is blurred in two passes, composited over the source image and then copied to the
 * output. Materials are created on the first render and destroyed with the component. Update
 * pulses the composite colour between green and white, and Awake must run first to create the
 * hidden camera and fetch the main one.
 */
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
	public static GlowEffect instance;

	public int downsample = 2;
	public float blurSize = 3;
	public Material compositeMaterial;
	public Shader blurShader;
	public Shader replacementShader;
	
	private Material blurMat_;
	private Material compMat_;
	private GameObject tempObj_;
	private Camera tempCam_;
	private Camera cam_;

	Color startColor_ = Color.green;
	Color endColor_ = Color.white;

	void CheckResources ()
	{
		// blurMat_ acts as the flag for both materials, so the parameters are set only on the
		// first render.
		if (blurMat_ != null)
			return;
		
		blurMat_ = new Material(blurShader);
		compMat_ = new Material(compositeMaterial);
		// The ratio is 1/2^downsample, so downsample 2 and blurSize 3 give an offset of 3 × 0.25 =
		// 0.75.
		float ratio = 1.0f / (1.0f * (1 << downsample));
		blurMat_.SetVector ("_Parameter", new Vector4 (blurSize * ratio, -blurSize * ratio, 0.0f, 0.0f));
	}
	
	void OnDestroy()
	{
		DestroyImmediate(blurMat_);
		DestroyImmediate(compMat_);
	}

	void Update ()
	{
		if (compMat_ != null)
		{
			// |sin(2t)| runs from 0 to 1 and back every π/2 seconds, about 1.57 s.
			float mix = Mathf.Abs(Mathf.Sin(Time.time * 2));
			Color color = Color.Lerp(startColor_, endColor_, mix);
			compMat_.color = color;
		}
	}

	void Awake()
	{
		instance = this;

		tempObj_ = new GameObject ("EffectCamera");
		tempObj_.transform.parent = transform;
		tempObj_.transform.localPosition = Vector3.zero;
		tempObj_.transform.localRotation = Quaternion.identity;
		tempObj_.transform.localScale = Vector3.one;
		tempCam_ = tempObj_.AddComponent<Camera> ();
		tempCam_.enabled = false;

		cam_ = GetComponent<Camera>();
	}

	void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		CheckResources ();

		// A right shift divides by 2^downsample: a width of 1920 with downsample 2 gives 480.
		int rtW = src.width >> downsample;
		int rtH = src.height >> downsample;
		
		RenderTexture temp = RenderTexture.GetTemporary(rtW, rtH, 8, RenderTextureFormat.RGB565);
		tempCam_.CopyFrom (cam_);
		tempCam_.targetTexture = temp;

		tempCam_.RenderWithShader (replacementShader, "GlowEffect");

		temp.MarkRestoreExpected();
		RenderTexture temp2 = RenderTexture.GetTemporary(rtW, rtH, 0, RenderTextureFormat.RGB565);

		// Pass 0 goes temp to temp2 and pass 1 goes back, so the blurred result ends up in temp.
		Graphics.Blit(temp, temp2, blurMat_, 0);
		Graphics.Blit(temp2, temp, blurMat_, 1);
		
		src.MarkRestoreExpected();
		Graphics.Blit(temp, src, compMat_);
		Graphics.Blit(src, dest);

		RenderTexture.ReleaseTemporary(temp);
		RenderTexture.ReleaseTemporary(temp2);
	}
}

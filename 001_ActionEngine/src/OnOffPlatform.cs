/*
 * A coloured platform whose groupId picks one of three colour variants. It shows only the matching
 * cube and glass box and keeps that cube as its view renderer. Group 0 skips all of this setup.
 * PlayEffect shows the effect and starts its animation.
 */
using ActionEngine;
using UnityEngine;

/// <summary>
/// 색깔 플렛폼
/// </summary>
[ExecuteInEditMode]
public class OnOffPlatform : BasePlatform
{
	public Material[] glassMaterials;
	public Material glassDefMaterial;
    public GameObject glassBox;

	public GameObject effectView;
	public Transform effectViewPivot;
	public SpriteAnimator effectViewAnimator;

	private Material glassColorMaterial;

	public Renderer[] cubes;
	private Renderer selectedCube_;

	// iPhone Only
	public GameObject[] glassBoxes;


	public void SetGlassColorActive(bool active)
	{
		// The loop excludes the last glass box, which is shown only when the colour glass is off.
		// E.g. with four boxes and groupId 2, active shows box 1 alone and inactive shows box 3
		// alone.
		for (int i = 0; i < glassBoxes.Length - 1; i++)
		{
			glassBoxes[i].SetActive(active && (i == GetMaterialId()));
		}

		glassBoxes[glassBoxes.Length-1].SetActive(!active);
	}

    public override Renderer GetViewRenderer(int index)
    {
        // Ignores the index, and returns null when groupId is 0 because no cube was selected.
        return selectedCube_;
    }

	#region Impl

	//* 그룹 아이디에 해당하는 머티리얼 인덱스 리턴
	int GetMaterialId()
	{
		// groupId 1, 2 and 3 map to 0, 1 and 2; larger values clamp to 2.
		return Mathf.Clamp(groupId-1, 0, 2);
	}

	protected override void OnInit()
	{
		base.OnInit();

		if(groupId == 0)
			return;

		int materialId = GetMaterialId();
		
		glassColorMaterial = glassMaterials[materialId];
		UpdateColor(materialId);

		effectView.SetActive(false);
		// The colour glass is shown when the platform starts hidden.
		SetGlassColorActive(visibleOnStart == false);
	}

	public void PlayEffect()
	{
		effectView.SetActive(true);
		effectViewAnimator.Play(true);
	}

	//* 선택된 색상의 큐브만 활성화
	void UpdateColor(int materialId)
	{
		for (int i = 0; i < cubes.Length; i++)
		{
			cubes[i].gameObject.SetActive(i == materialId);
			if (i == materialId)
				selectedCube_ = cubes[i];
		}
	}

	#endregion
}

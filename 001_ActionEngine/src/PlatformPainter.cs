/*
 * Reshapes the platform objects of one map in stages. Paint gathers the active objects and gives
 * each one that has a brush a pooled PlatformModification record. It then runs every modifier in
 * list order over those records: Setup, then IsModifiable and ModifyMesh for each target, then
 * Finish. After that, each mapper applies the finished record to its object, and the record goes
 * back to the pool. SetObjects must be called before Paint. Because modifiers run in order, a
 * later modifier overwrites fields that an earlier one set.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class PlatformPainter
{
	public delegate void PlatformModificationMapper(PlatformObject obj, PlatformModification modification);

	private PlainObjectPool<PlatformModification> modPool_;

	/// <summary>
	/// Maps each target object to its record for a single Paint, and is emptied when the next Paint
	/// starts.
	/// </summary>
	private Dictionary<PlatformObject, PlatformModification> mods_ = new Dictionary<PlatformObject, PlatformModification>();

	private PlatformPainterOptions options_;

	private List<PlatformModifierBase> modifiers_;

	private List<PlatformModificationMapper> mappers_;

	private List<PlatformObject> objects_;

	private List<PlatformObject> allObjects_ = new List<PlatformObject>();

	private List<PlatformObject> targetObjects_ = new List<PlatformObject>();

	internal PlatformPainter(PlatformPainterOptions options, List<PlatformModifierBase> modifiers, List<PlatformModificationMapper> mappers)
	{
		options_ = options;
		modifiers_ = modifiers;
		mappers_ = mappers;
		// The release hook clears each record, so a reused record carries no values from an
		// earlier object or paint.
		modPool_ = new PlainObjectPool<PlatformModification>(() => new PlatformModification(), 50);
		modPool_.SetReleaseHook(delegate(PlatformModification x)
		{
			x.Clear();
		});
	}

	/// <summary>
	/// Copies the record's meshes, material and rotation onto the object. It then turns the four
	/// side scale adds into a size and an offset. Example: frontScaleAdd = -0.2 gives depth 0.8 and
	/// z offset +0.1, so the shrunken front pulls the centre back by half the change. leftScaleAdd
	/// = -0.2 gives width 0.8 and x offset -0.1.
	/// </summary>
	public static void DefaultMeshMapper(PlatformObject obj, PlatformModification modification)
	{
		if (modification != null)
		{
			if (obj.BaseMf != null)
			{
				obj.BaseMf.sharedMesh = modification.mesh;
			}
			if (obj.ShadowMf != null)
			{
				obj.ShadowMf.sharedMesh = modification.shadowMesh;
			}
			if (obj.GetViewRenderer() != null)
			{
				obj.GetViewRenderer().sharedMaterial = modification.material;
			}
			obj.GetViewTransform().localRotation = modification.rotation;
			// num and num2 are the width and x offset, and num3 and num4 are the depth and z
			// offset. Before any change they are 1, 0, 1 and 0.
			float num = 1f;
			float num2 = 0f;
			float num3 = 1f;
			float num4 = 0f;
			if (modification.frontScaleAdd != 0f)
			{
				num3 += modification.frontScaleAdd;
				num4 -= modification.frontScaleAdd * 0.5f;
			}
			if (modification.backScaleAdd != 0f)
			{
				num3 += modification.backScaleAdd;
				num4 += modification.backScaleAdd * 0.5f;
			}
			if (modification.leftScaleAdd != 0f)
			{
				num += modification.leftScaleAdd;
				num2 += modification.leftScaleAdd * 0.5f;
			}
			if (modification.rightScaleAdd != 0f)
			{
				num += modification.rightScaleAdd;
				num2 -= modification.rightScaleAdd * 0.5f;
			}
			Quaternion quaternion = Quaternion.Inverse(obj.transform.rotation);
			// The size is rotated into the object's local frame, including the record's rotation,
			// and Abs() removes the negative components a rotation can produce. The offset undoes
			// only the world rotation.
			Vector3 sizedScale = (quaternion * Quaternion.Inverse(modification.rotation) * new Vector3(num, 1f, num3)).Abs();
			Vector3 sizedPos = quaternion * new Vector3(num2, 0f, num4);
			obj.sizedScale = sizedScale;
			obj.sizedPos = sizedPos;
		}
	}

	/// <summary>
	/// The list is kept by reference and may include inactive objects, because Paint checks
	/// activeSelf on every call.
	/// </summary>
	public void SetObjects(List<PlatformObject> objects)
	{
		objects_ = objects;
	}

	public void SetOptions(PlatformPainterOptions options)
	{
		options_ = options;
	}

	/// <summary>
	/// The dictionary indexer throws for objects without a record. Paint only calls this for
	/// targetObjects_, and each of those was given a record.
	/// </summary>
	private PlatformModification LoadModification(PlatformObject obj)
	{
		return mods_[obj];
	}

	private void SaveModification(PlatformObject obj, PlatformModification mesh)
	{
		mods_[obj] = mesh;
	}

	public void Paint()
	{
		// Clears all state from the previous paint, so objects that were removed or deactivated
		// since then are not touched again.
		allObjects_.Clear();
		targetObjects_.Clear();
		mods_.Clear();
		for (int i = 0; i < objects_.Count; i++)
		{
			PlatformObject platformObject = objects_[i];
			if (!platformObject.gameObject.activeSelf)
			{
				continue;
			}
			allObjects_.Add(platformObject);
			// Objects without a brush stay in allObjects_, where modifiers can see them as
			// context, but they are never modified.
			if (platformObject.brush != null)
			{
				PlatformModification platformModification = modPool_.GetObject();
				SaveModification(platformObject, platformModification);
				targetObjects_.Add(platformObject);
			}
		}
		for (int j = 0; j < modifiers_.Count; j++)
		{
			PlatformModifierBase platformModifierBase = modifiers_[j];
			// Setup gets both lists on every paint, so a modifier rebuilds any per-paint state
			// here, such as a position lookup.
			platformModifierBase.Setup(allObjects_, targetObjects_, options_);
			for (int k = 0; k < targetObjects_.Count; k++)
			{
				PlatformObject platformObject2 = targetObjects_[k];
				PlatformBrush brush = platformObject2.brush;
				PlatformModification platformModification2 = LoadModification(platformObject2);
				if (platformModifierBase.IsModifiable(platformObject2, brush, platformModification2))
				{
					platformModifierBase.ModifyMesh(platformObject2, brush, platformModification2);
				}
			}
			platformModifierBase.Finish();
		}
		for (int l = 0; l < targetObjects_.Count; l++)
		{
			PlatformObject platformObject3 = targetObjects_[l];
			PlatformModification modification = LoadModification(platformObject3);
			for (int m = 0; m < mappers_.Count; m++)
			{
				mappers_[m](platformObject3, modification);
			}
			// The record is released only after every mapper has run. Any mapper that kept a
			// reference to it would later find it cleared by the release hook.
			modPool_.ReleaseObject(modification);
		}
	}

	public void Destroy()
	{
		for (int i = 0; i < modifiers_.Count; i++)
		{
			modifiers_[i].Destroy();
		}
	}
}

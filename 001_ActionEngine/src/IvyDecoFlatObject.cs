/*
 * Decorative flat object with a map-edited layerOrder, saved and restored under that key. At init,
 * layerOrder shifts the sorter's addDistance by -0.01 per step; layerOrder 3 adds -0.03.
 */
using System.Collections.Generic;
using UnityEngine;

public class IvyDecoFlatObject : DecoFlatObject, IMapNonAlignable
{
	[SerializeField]
	private RenderLayerSortable sortable;

	[MapEditing]
	[SerializeField]
	private int layerOrder;

	protected override void OnInit()
	{
		base.OnInit();

		if (sortable != null)
		{
			sortable.addDistance += layerOrder * -0.01f;
		}
	}

	public override void	Editing_Save(Dictionary<string, object> props)
	{
		base.Editing_Save(props);
		props.Add("layerOrder", layerOrder);
	}

	public override void Editing_Restore(Dictionary<string, object> props)
	{
		base.Editing_Restore(props);
		layerOrder = props.GetValue("layerOrder", 0);
	}

	public override Vector3 SnapPosition(Vector3 position, Vector3 rotation)
	{
		// A y angle near a multiple of 180, such as 0, 180 or -360, rounds z to a whole number;
		// any other angle, such as 90, rounds x instead.
		float yAngle = Mathf.Abs(rotation.y % 180f);

		if (yAngle <= 0.1f)
		{
			position.z = Mathf.RoundToInt(position.z);
		}
		else
		{
			position.x = Mathf.RoundToInt(position.x);
		}
		return position;
	}
}

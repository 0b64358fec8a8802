/*
 * Container group whose active state at init comes from the map-edited visibleOnStart flag, which
 * is saved and restored under the same key, defaulting to true.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 기능 수행을 하는 기능 오브젝트를 묶는 역할을 하는 컨테이너
/// </summary>
public class FunctionGroup : MapObjectGroupBase
{
	[MapEditing]
	[SerializeField]
	private bool visibleOnStart = true;

	protected override void OnInit()
	{
		base.OnInit();
		gameObject.SetActive(visibleOnStart);
	}

	public override void Editing_Restore(Dictionary<string, object> props)
	{
		base.Editing_Restore(props);
		visibleOnStart = props.GetValue("visibleOnStart", true);
	}

	public override void Editing_Save(Dictionary<string, object> props)
	{
		base.Editing_Save(props);
		props.Add("visibleOnStart", visibleOnStart);
	}

}

/*
 * Provides "Active" and "SetParent" steps. Each reads its target GameObject and arguments while
 * the sequence is built, then applies the change from a callback.
 */
using UnityEngine;
using DG.Tweening;
using TinyJSON;

public static class GameObjectActionExtension
{
	public static void Register()
	{
		ActionConverter.RegisterExtensionFunc("Active", _p_Active);
		ActionConverter.RegisterExtensionFunc("SetParent", _p_SetParent);
	}
	
	private static void _p_Active(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		
		GameObject game_obj = props.GetTargetGameObject(odict);
		// The value is cast straight to bool rather than read through GetBool, and it defaults to
		// true when "val" is absent.
		bool value = (bool)props.GetProperty(odict, "val", true);
		
		seq.AppendCallback(() => {
			game_obj.SetActive(value);
		});
	}
	
	private static void _p_SetParent(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		GameObject game_obj = props.GetTargetGameObject(odict);
		GameObject parent = props.GetGameObject(props.GetProperty(odict, "prn", null));
		
		seq.AppendCallback(() => {
			// A missing or null "prn" moves the object to the scene root.
			game_obj.transform.SetParent(parent != null ? parent.transform : null);
		});
	}
}

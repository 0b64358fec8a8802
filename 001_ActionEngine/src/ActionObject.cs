/*
 * Loads an action description from a JSON TextAsset into a MultiOrderedDictionary and turns it
 * into a playable ActionConverter. Named targets are gathered into targetDict_ before
 * ActionConverter.load receives both: values passed to Set, the owning GameObject as "self", and
 * the inspector prop arrays. Play kills any converter it started earlier before building a new
 * one, and OnDestroy kills the current one, so ac_ tracks at most one running converter per
 * component. AnimationActionExtension registers two named functions that only append callbacks to
 * a DOTween Sequence, so animations start when the sequence reaches them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using TinyJSON;

public class ActionObject : MonoBehaviour {
	
	public bool playOnAwake;
	public TextAsset actionJson;
	public ActionObjectEvents hooks;
	
	public GameObjectProp[] gameObjs;
	public FloatProp[] floats;
	public BoolProp[] bools;
	public Vector3Prop[] vector3s;
	public TransformRefProp[] transformRefs;
	public SubActionProp[] subActions;
	public ScriptProp[] scripts;
	
	/// <summary>
	/// The converter started by the last Play. Complete and Kill act on it, and Kill sets it back
	/// to null.
	/// </summary>
	private ActionConverter ac_ = null;
	private MultiOrderedDictionary actionDict_ = null;
	/// <summary>
	/// Kept across Create calls, so keys given to Set stay until they are overwritten. "self" and
	/// the prop values are written again on every Create.
	/// </summary>
	private Dictionary<string, object> targetDict_ = new Dictionary<string, object>();
	
	// Initialization
	void Awake()
	{
		// Loading happens before the optional Play, so actionDict_ is ready when Awake plays the
		// action.
		ReloadAction();
		if (playOnAwake)
		{
			Play();
		}
	}

	public void ReloadAction()
	{
		// With no asset, actionDict_ keeps its previous value. It stays null if nothing was ever
		// loaded, and Create then tries to load again.
		if (actionJson == null) return;
		
		actionDict_ = ActionConverter.loadJSON(actionJson);
	}

	void OnDestroy()
	{
		Kill();
	}
	// Main Functions
	public ActionObject Set(string key, object value)
	{
		targetDict_[key] = value;
		return this;
	}
	
	public ActionObject Set(string key, Action lambda)
	{
		targetDict_[key] = lambda;
		return this;
	}
	
	public ActionConverter Create()
	{
		if (actionDict_ == null)
			ReloadAction();
		
		targetDict_["self"] = gameObject;
		// The onCreate hook runs after "self" is set and before the props fill the dictionary, so
		// it can still call Set.
		if (hooks != null && hooks.onCreate != null) hooks.onCreate.Invoke(this);
		FillTargetDictByProps();
		ActionConverter ret = ActionConverter.load(actionDict_, targetDict_);

		if (hooks != null && hooks.onPlay != null)
			ret.OnPlay(() => hooks.onPlay.Invoke(this));
		if (hooks != null && hooks.onComplete != null)
			ret.OnComplete(() => hooks.onComplete.Invoke(this));
		return ret;
	}
	
	public ActionConverter Play(bool unscaled=false)
	{
		// Stops the previous converter before ac_ is replaced; otherwise the earlier run would
		// keep playing untracked.
		Kill();
		this.ac_ = Create().SetUnscaled(unscaled);
		return ac_.Play();
	}
	
	public void Complete()
	{
		if (ac_ == null) return;
		ac_.Complete();
	}

	public void Kill()
	{
		if (ac_ != null)
		{
			ac_.Kill();
		}
		ac_ = null;
	}
	
	/// <summary>
	/// Returns null when no prop has the key. The cast throws InvalidCastException when the first
	/// prop with that key is of another type.
	/// </summary>
	public T FindProp<T>(string key) where T : ActionPropBase
		{ return (T)FindAnyProp(key); }
	
	/// <summary>
	/// With the default, a missing key returns -1.
	/// </summary>
	public float GetFloatPropValue(string key, float defValue=-1)
	{
		FloatProp prop = FindProp<FloatProp>(key);
		if (prop == null) return defValue;
		return prop.value;
	}
	
	public bool GetBoolPropValue(string key, bool defValue=false)
	{
		BoolProp prop = FindProp<BoolProp>(key);
		if (prop == null) return defValue;
		return prop.value;
	}

	public ActionPropBase FindAnyProp(string key)
		{ return _FindProp(key, gameObjs, floats, bools, vector3s, transformRefs, subActions, scripts); }
	
	// Private Functions
	private ActionPropBase _FindProp(string key, params ActionPropBase[][] propsByType)
	{
		for (int i = 0; i < propsByType.Length; ++i)
		{
			ActionPropBase[] props = propsByType[i];
			if (props == null) continue;
			
			for (int j = 0; j < props.Length; ++j)
			{
				ActionPropBase prop = props[j];
				if (prop.key == key)
					return prop;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The fixed order matches FindAnyProp's search order.
	/// </summary>
	private void FillTargetDictByProps()
	{
		_FillTargetDict(gameObjs);
		_FillTargetDict(floats);
		_FillTargetDict(bools);
		_FillTargetDict(vector3s);
		_FillTargetDict(transformRefs);
		_FillTargetDict(subActions);
		_FillTargetDict(scripts);
	}
	
	private void _FillTargetDict(ActionPropBase[] props)
	{
		if (props == null) return;
		
		for (int i = 0; i < props.Length; ++i)
		{
			props[i].FillTargetDict(targetDict_);
		}
	}
}

// 拡張用のクラスを登録
public static class AnimationActionExtension
{
	public static void Register()
	{
		ActionConverter.RegisterExtensionFunc("PlayAnimation", _p_PlayAnimation);
		ActionConverter.RegisterExtensionFunc("PlayCharAnimation", _p_PlayCharAnimation);
	}
	
	private static void _p_PlayAnimation(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;

		// "ani" may hold an Animator or a GameObject. Both it and the state name "nam" are
		// resolved while the sequence is built, not when the callback runs.
		object ani_obj = props.GetProperty(odict, "ani", "");
		string name = props.GetString(props.GetProperty(odict, "nam", ""));
		// An Animator is used as is. Anything else is cast to GameObject and its Animator
		// component is fetched.
		Animator ani = (ani_obj as Animator) ?? ((GameObject)ani_obj).GetComponent<Animator>();
		
		seq.AppendCallback(() => {
			ani.Play(name);
		});
	}
	
	private static void _p_PlayCharAnimation(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		
		string name = props.GetString(props.GetProperty(odict, "nam", ""));
		// Speed defaults to 1 and "idl" defaults to true when the keys are absent.
		float speed = props.GetFloat(props.GetProperty(odict, "spd", 1f));
		bool toIdle = props.GetBool(props.GetProperty(odict, "idl", true));
		
		// A single Param object is built once and captured by the callback, so every run of this
		// sequence passes the same instance.
		CharacterPlayAnimationAnimState.Param param = new CharacterPlayAnimationAnimState.Param();
		param.animationName = name;
		param.speed = speed;
		param.toIdle = toIdle;
		
		seq.AppendCallback(() => {
			GameScene.instance.Character.SetAnimState<CharacterPlayAnimationAnimState>(param, false);
		});
	}
}

/*
 * Resolves action parameters against a stack of source dictionaries, where any string starting
 * with '$' is a key to look up in that stack. The typed getters turn raw values such as ints,
 * doubles and lists into floats, ints, strings, vectors, game objects and DOTween eases, resolving
 * '$' references first with a fallback suited to the type. GetProperty and GetTargetGameObject
 * apply the same lookup to MultiOrderedDictionary entries.
 */
using ActionEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ActionProps
{
    /// <summary>
    /// The last element is the top; lookups walk from the end, so later pushes shadow earlier ones.
    /// </summary>
    private List<Dictionary<string, object>> srcDictStack_ =
    new List<Dictionary<string, object>>();

    public ActionProps()
    {
    }

    public void Push(Dictionary<string, object> srcDict)
    {
        this.srcDictStack_.Add(srcDict);
    }

    public void Pop(int cnt = 1)
    {
        if (cnt <= 0) return;
        // Removes the top cnt entries; popping more than were pushed gives a negative start index,
        // which RemoveRange rejects with an exception.
        this.srcDictStack_.RemoveRange(this.srcDictStack_.Count -cnt, cnt);
    }

    public object GetFromSrc(string key, object if_empty)
    {
        if (key == null) return if_empty;
        // Keys keep their '$', so "$hp" is looked up as "$hp". A value found that is itself a '$'
        // string is resolved again from the top, so "$a" → "$b" → 5 yields 5.
        for (int i = this.srcDictStack_.Count - 1; i >= 0; --i)
        {
            var srcDict = this.srcDictStack_[i];
            if (!srcDict.ContainsKey(key))
                continue;
            object obj = srcDict[key];
            if (obj is string && ((string)obj).Length > 0 && ((string)obj)[0] == '$')
                return GetFromSrc((string)obj, if_empty);
            return obj;
        }
        return if_empty;
    }

    public bool GetBool(object obj)
    {
        if (obj == null) return false;
        if (obj is int)
            return ((int)obj != 0);
        if (obj is float)
            return ((float)obj != 0);
        if (obj is double)
            return ((double)obj != 0);
        if (obj is string && ((string)obj).Length > 0 && ((string)obj)[0] == '$')
            return GetBool(GetFromSrc((string)obj, false));
        return (bool)obj;
    }

    public float GetFloat(object obj)
    {
        if (obj is int)
            return (int)obj;
        if (obj is double)
            return (float)(double)obj;
        if (obj is string && ((string)obj).Length > 0 && ((string)obj)[0] == '$')
            return GetFloat(GetFromSrc((string)obj, (float)0));
        return (float)obj;
    }
    /// <summary>
    /// A missing '$' reference yields an empty string, and types other than int, double and string,
    /// floats included, give null.
    /// </summary>
    public string GetString(object obj)
    {
        if (obj is int)
            return "" + (int)obj;
        if (obj is double)
            return "" + (double)obj;
        if (obj is string && ((string)obj).Length > 0 && ((string)obj)[0] == '$')
            return GetString(GetFromSrc((string)obj, ""));
        if (obj is string)
            return (string)obj;
        return null;
    }
    public int GetInt(object obj)
    {
        // Truncates toward zero, so 2.7 gives 2 and -2.7 gives -2.
        if (obj is float)
            return (int)(float)obj;
        if (obj is double)
            return (int)(double)obj;
        if (obj is string && ((string)obj).Length > 0 && ((string)obj)[0] == '$')
            return GetInt(GetFromSrc((string)obj, 0));
        return (int)obj;
    }


    public Vector3 GetVector3(object obj)
    {
        // Elements go through GetFloat, so each may be a number or its own '$' reference; elements
        // past the third are ignored.
        if (obj is List<object>)
        {
            List<object> list = (List<object>)obj;
            return new Vector3(GetFloat(list[0]), GetFloat(list[1]), GetFloat(list[2]));
        }
        else if (obj is string && ((string)obj).Length > 0 && ((string)obj)[0] == '$')
            return GetVector3(GetFromSrc((string)obj, Vector3.zero));
        return (Vector3)obj;
    }
    public GameObject GetGameObject(object obj)
    {
        if (obj is string && ((string)obj).Length > 0 && ((string)obj)[0] == '$')
            return GetGameObject(GetFromSrc((string)obj, null));
        return (GameObject)obj;
    }

    public Ease getEase(object obj)
    {
        if (obj is Ease)
            return (Ease)(int)obj;
        var str = GetString(obj);
        return (Ease)System.Enum.Parse(Ease.Linear.GetType(), str);
    }
    public DG.Tweening.EaseFunction getCustomEase(object obj)
    {
        if (obj is EaseFunction)
            return (EaseFunction)(System.Object)obj;
        var str = GetString(obj);
        return ActionConverter.GetCustomEaseFunc(str);

    }
    /// <summary>
    /// A custom ease function wins; only when it is null is the value parsed as an Ease member
    /// name.
    /// </summary>
    public void SetEase(Tween tween, object eas)
    {
        {
            var easFunc = getCustomEase(eas);
            if (easFunc != null)
            {
                tween.SetEase(easFunc);
                return;
            }
        }


        {
            var ease = getEase(eas);
            tween.SetEase(ease);
            return;
        }
    }
    

    public GameObject GetTargetGameObject(MultiOrderedDictionary json_obj)
    {
        // GetProperty has already resolved '$' strings, so a remaining string such as the default
        // "self" is used directly as a source key.
        object target_goset_obj = GetProperty(json_obj, "obj", "self");
        // 名前指定ならソースから参照。
        if (target_goset_obj is string)
            return (GameObject)GetFromSrc((string)target_goset_obj, null);
        return (GameObject)target_goset_obj;
    }
    public object GetProperty(MultiOrderedDictionary json_obj, string key, object if_empty)
    {
        if (!json_obj.Contains(key)) return if_empty;
        var obj = json_obj[key];
        if (obj is string && ((string)obj).Length > 0 && ((string)obj)[0] == '$')
            return GetFromSrc((string)obj, if_empty);
        return obj;
    }

};

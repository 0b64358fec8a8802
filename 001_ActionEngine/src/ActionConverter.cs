/*
 * Turns a JSON action description into a DOTween Sequence and wraps it with play, kill and
 * completion controls. Initialize fills a static table of tween shortcuts by reflecting over
 * DO-prefixed extension methods, then registers the built-in control-flow extensions, so it must
 * run before any load. Loading pushes the caller's default properties onto an ActionProps stack
 * and parses the root object as a "Sequence". Parse sends each key either to a reflected tween
 * shortcut or to a registered extension, and the extensions call back into Parse for their nested
 * keys. Play applies the auto-kill, time-scale and loop settings chosen beforehand.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using DG.Tweening;

using System.IO;

public class ActionConverter
{
    /// <summary>
    /// Property scope stack for this converter; _load pushes the default properties onto it before
    /// parsing and pops them afterwards, so the stack ends balanced.
    /// </summary>
    private ActionProps props_;
    /// <summary>
    /// Built sequence; it becomes null when DOTween kills it (through the OnKill hook) or when Kill
    /// is called, which is why the readers below check for null.
    /// </summary>
    private Sequence seq_;

    /// <summary>
    /// These three settings are only stored here and applied in Play, so changes made after Play do
    /// not affect the run already started.
    /// </summary>
    private bool isAutoKill_ = true;
    private bool isUnscaled_ = false;
    private int loops_ = 1;

    /// <summary>
    /// Each extension receives the sequence to append to, the current property scopes and the raw
    /// JSON value stored under its key.
    /// </summary>
    public delegate void ExtensionFunc(Sequence seq, ActionProps props, object obj);
    /// <summary>
    /// Shared by every converter and keyed by JSON key name.
    /// </summary>
    private static Dictionary<string, ExtensionFunc> actionExtensions_ = new Dictionary<string, ExtensionFunc>();
    private static Dictionary<string, EaseFunction> customEaseFuncs_ = new Dictionary<string, EaseFunction>();

    /// <summary>
    /// Parses an empty object, so the result has no tweens and a duration of 0; it still needs
    /// Initialize to have run, because Parse reads the shortcut table.
    /// </summary>
    public static ActionConverter Empty()
    {
        var json_obj = new MultiOrderedDictionary();
        var dict = new Dictionary<string, object>();
        return load(json_obj, dict);
    }

    /// <summary>
    /// Duration(true) counts loops, so a 2 s sequence played with SetLoops(3) reports 6. Loops are
    /// only applied in Play, so before that it reports 2.
    /// </summary>
    public float duration {
        get {
            if (seq_ == null) return 0;
            return seq_.Duration( true );
        }
    }
    public Sequence Sequence { get { return seq_; } }

    public static void Initialize()
    {
        // The shortcut table doubles as the run-once flag, so repeated calls do nothing.
        if (dotActionTable_ != null) return;

        _registerDOTActions();
        RegisterDefaultExtensions();
    }

    /// <summary>
    /// A later registration replaces an earlier one under the same name. Initialize registers the
    /// defaults only once, so a custom "Wait" registered after Initialize overrides the built-in
    /// one, while one registered before it is overwritten.
    /// </summary>
    public static void RegisterExtensionFunc(string funcName, ExtensionFunc func)
    {
        actionExtensions_[funcName] = func;
    }

    public static void RegisterEaseFunc(string funcName, EaseFunction func)
    {
        customEaseFuncs_[funcName] = func;
    }

    public static bool HasCustomEaseFunc(string funcName)
    {
        return customEaseFuncs_.ContainsKey(funcName);
    }

    public static EaseFunction GetCustomEaseFunc(string funcName)
    {
        if (HasCustomEaseFunc(funcName)) return customEaseFuncs_[funcName];
        return null;
    }

    public static MultiOrderedDictionary loadJSON(string resource_name)
    {
        TextAsset ta = Resources.Load<TextAsset>(resource_name);
        return loadJSON(ta);
    }

    public static MultiOrderedDictionary loadJSON(TextAsset resource)
    {
        return _loadJSON(resource.text);
    }

    public static MultiOrderedDictionary _loadJSON(string text)
    {
        // The top-level JSON value must be an object; any other root makes this cast throw.
        MultiOrderedDictionary json_obj = (MultiOrderedDictionary)(MiniJSON.MultiOrderedJson.Deserialize(text));
        return json_obj;
    }

    public static ActionConverter load(string resource_name, Dictionary<string, object> target_dict)
    {
        return (new ActionConverter())._load(loadJSON(resource_name), target_dict);
    }

    public static ActionConverter load(MultiOrderedDictionary json_obj, Dictionary<string, object> target_dict)
    {
        return (new ActionConverter())._load(json_obj, target_dict);
    }

    private ActionConverter _load(MultiOrderedDictionary json_obj, Dictionary<string, object> defaultProps)
    {
        this.props_ = new ActionProps();

        // The outer sequence uses linear easing, so only the easing of each child tween shapes the
        // motion.
        this.seq_ = DOTween.Sequence()
            .SetEase(Ease.Linear)
            .OnKill( () => {
                this.seq_ = null;
            });
        // Makes "self" also reachable as "$self" without overwriting an existing "$self"; the
        // ForEach extensions apply the same rule to each element.
        if( ! defaultProps.ContainsKey("$self") && defaultProps.ContainsKey("self") ){
            defaultProps["$self"] = defaultProps["self"];
        }
        this.props_.Push(defaultProps);
        // The root object is treated as the body of a "Sequence", so its keys play one after
        // another.
        Parse(seq_, this.props_, "Sequence", json_obj);
        this.props_.Pop();
        
        return this;
    }

    public bool IsPlaying()
    {
        if( seq_ == null ) return false;
        return seq_.IsPlaying();
    }

    public void Kill()
    {
        if( seq_ == null ) return;
        seq_.Kill();
        seq_ = null;
    }

    /// <summary>
    /// Needs a live sequence: after Kill or an auto-kill, seq_ is null and this call fails.
    /// </summary>
    public ActionConverter OnPlay(TweenCallback onPlay)
    {
        seq_.OnPlay(onPlay);
        return this;
    }

    public ActionConverter OnComplete(TweenCallback onComplete)
    {
        seq_.OnComplete(onComplete);
        return this;
    }

    public ActionConverter SetAutoKill( bool autoKill )
    {
        isAutoKill_ = autoKill;
        return this;
    }

    public ActionConverter SetUnscaled( bool isUnscaled = true )
    {
        isUnscaled_ = isUnscaled;
        return this;
    }

    public ActionConverter SetLoops( int loops )
    {
        loops_ = loops;
        return this;
    }

    /// <summary>
    /// SetUpdate(true) runs the sequence on unscaled time, so it ignores Time.timeScale. A loop
    /// count of -1 repeats forever. As with the callbacks above, this needs seq_ to be non-null.
    /// </summary>
    public ActionConverter Play()
    {
        seq_.SetAutoKill(isAutoKill_)
            .SetUpdate(isUnscaled_)
            .SetLoops(loops_)
            .PlayImmediately();
        return this;
    }

    public void Complete()
    {
        // Jumps to the end and fires the callbacks it skipped.
        seq_.Complete(true);
    }

    public YieldInstruction WaitForCompletion()
    {
        return this.seq_.WaitForCompletion();
    }

    /// <summary>
    /// Tween shortcuts take precedence over extensions of the same name. For example, "Move" is
    /// handled by AddDotAction and "Wait" by _p_Wait, while an unknown key throws and aborts the
    /// whole load.
    /// </summary>
    private static void Parse(Sequence seq, ActionProps props, string key_name, object obj)
    {
        if( dotActionTable_.ContainsKey( key_name ) ){
            AddDotAction(key_name, seq, props, obj);
            return;
        }

        ExtensionFunc func = null;
        actionExtensions_.TryGetValue(key_name, out func);
        
        if( func == null ){
            throw( new Exception("Couldn't find a extension: " + key_name) );
        }
        
        func(seq, props, obj);
    }

    /// <summary>
    /// Scans every loaded assembly for extension methods declared on top-level, non-generic sealed
    /// types (the way static classes appear to reflection), whose first parameter is exactly t and
    /// whose name starts with "DO". Because the type must match exactly, methods declared for a
    /// base class are not found for a derived one. Each method is keyed as name plus ":" plus the
    /// second parameter's type name, with Single written as float. For example, DOMoveX(Transform,
    /// float, …) becomes "DOMoveX:float". When two overloads share that key, the one scanned last
    /// wins.
    /// </summary>
    private static Dictionary<string, MethodInfo> _findStaticMethods( Type t )
    {
        var ret = new Dictionary<string, MethodInfo>();
        
        var types = new List<Type>();
        
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        foreach( Assembly assm in assemblies ){
            types.AddRange(assm.GetTypes());
        }

        foreach( Type type in types ){
            if( ! type.IsSealed || type.IsGenericType || type.IsNested ) continue;

            foreach( MethodInfo methodInfo in type.GetMethods(BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Static) ){
                ParameterInfo[] pInfos = methodInfo.GetParameters();

                if( ! methodInfo.IsDefined( typeof(System.Runtime.CompilerServices.ExtensionAttribute), false ) ) continue;
                if( ! pInfos[0].ParameterType.Equals(t) ) continue;
                if( ! methodInfo.Name.StartsWith("DO") ) continue; 
                
                ret[methodInfo.Name + ":" + pInfos[1].ParameterType.Name.Replace("Single", "float") ] = methodInfo;
            }
        }
        return ret;
    }

    /// <summary>
    /// Describes how one shortcut applies to one component type. defaultParam is passed as the
    /// fourth argument when the method takes four parameters.
    /// </summary>
    private struct DotActionInfo
    {
        public string paramName;
        public string paramType;
        public object defaultParam;
        public MethodInfo method;
    }

    /// <summary>
    /// Maps a shortcut name to component type name (Type.Name, such as "Transform" or "Image") to
    /// tween info; the JSON "typ" value must match one of these inner keys.
    /// </summary>
    private static Dictionary<string, Dictionary<string, DotActionInfo>> dotActionTable_;
    private static Func<Type, AddFunc> abd;
    /// <summary>
    /// Arguments: the DO method name without its prefix, an optional alternative JSON name, the
    /// JSON key that holds the end value, its type name, and the extra argument.
    /// </summary>
    private delegate void AddFunc(string baseTweenFunc, string explicitShortcut, string paramName, string paramType, object defaultParam);

    private static void _registerDOTActions()
    {
        dotActionTable_ = new Dictionary<string, Dictionary<string, DotActionInfo>>();

        // For one component type, this scans its methods once and returns an adder that closes
        // over that type and the scan result.
        Func<Type, AddFunc> abd = delegate(Type t) {
            var method_dict = _findStaticMethods(t);

            AddFunc addFunc = delegate( string baseTweenFunc, string explicitShortcut, string paramName, string paramType, object defaultParam ) {
                // A different JSON name lets one DOTween method be registered twice with different
                // defaults. For example, "RotateFast" reuses DORotate:Vector3 but passes
                // RotateMode.Fast.
                var shortcut = (explicitShortcut != null) ? explicitShortcut : baseTweenFunc;
                if( ! dotActionTable_.ContainsKey( shortcut ) ){
                    dotActionTable_[shortcut] = new Dictionary<string, DotActionInfo>();
                }

                var key = "DO" + baseTweenFunc + ":" + paramType;
                // If no matching method was found, method_dict[key] throws, so every registration
                // below must correspond to a DO method found for that type.
                dotActionTable_[shortcut][t.Name] = new DotActionInfo {
                    paramName=paramName,
                    paramType=paramType,
                    defaultParam=defaultParam,
                    method=method_dict[key],
                };
            };

            return addFunc;
        };

        AddFunc add;

        add = abd(typeof(Transform));
        // For the Move family, the fourth argument is DOTween's snapping flag, here always off.
        add("Move", null, "pos", "Vector3", false);
        add("MoveX", null, "val", "float", false);
        add("MoveY", null, "val", "float", false);
        add("MoveZ", null, "val", "float", false);
        add("LocalMove", null, "pos", "Vector3", false);
        add("LocalMoveX", null, "val", "float", false);
        add("LocalMoveY", null, "val", "float", false);
        add("LocalMoveZ", null, "val", "float", false);
        add("Rotate", null, "rot", "Vector3", RotateMode.FastBeyond360);
        add("LocalRotate", null, "rot", "Vector3", RotateMode.FastBeyond360);
        add("Rotate", "RotateFast", "rot", "Vector3", RotateMode.Fast);
        add("LocalRotate", "LocalRotateFast", "rot", "Vector3", RotateMode.Fast);
        // DOScale with a Vector3 takes three parameters, so the null default is never passed.
        add("Scale", null, "scl", "Vector3", null);
        add("ScaleX", null, "val", "float", null);
        add("ScaleY", null, "val", "float", null);
        add("ScaleZ", null, "val", "float", null);
        
        add = abd(typeof(SpriteRenderer));
        add("Fade", null, "val", "float", null);
        add("Color", null, "clr", "Color", null);
        
        add = abd(typeof(UnityEngine.UI.Image));
        add("Fade", null, "val", "float", null);
        add("Color", null, "clr", "Color", null);
        
        add = abd(typeof(ColorMultiplier));
        add("Color", null, "clr", "Color", null);
        add("Fade", null, "val", "float", null);

        add = abd(typeof(UnityEngine.UI.Graphic));
        add("Color", null, "clr", "Color", null);

        add = abd(typeof(UnityEngine.RectTransform));
        add("SizeDeltaY", null, "val", "float", null);

        add = abd(typeof(UnityEngine.CanvasGroup));
        add("Fade", null, "val", "float", null);
    }

    private static void AddDotAction(string name, Sequence seq, ActionProps props, object obj)
    {
        MultiOrderedDictionary json_obj = (MultiOrderedDictionary)obj;

        // JSON keys: "typ" names the component type (Transform by default), "dur" is the duration
        // in seconds (0 by default), "eas" goes to SetEase, and "rel" is unboxed directly, so it
        // must resolve to a real bool.
        string type = props.GetString( props.GetProperty( json_obj, "typ", "Transform" ) );
        GameObject target = props.GetTargetGameObject(json_obj);
        float duration = props.GetFloat( props.GetProperty( json_obj, "dur", 0.0f ) );
        object ease_obj = props.GetProperty( json_obj, "eas", "Unset" );
        bool rel =  (bool)props.GetProperty( json_obj, "rel", false );
        
        // simple check
        Dictionary<string, DotActionInfo> dotActionInfos = null;
        // Parse has already checked this, so the guard only matters for direct calls.
        if( ! dotActionTable_.TryGetValue( name, out dotActionInfos ) ) return;

        // Throws if the shortcut is not registered for this type, for example "Move" with typ
        // "Image".
        var actionInfo = dotActionInfos[type];

        // handle param type
        object param = null;
        // Fills the end value. A missing Vector3 becomes zero and a missing Color becomes white. A
        // list is read as RGBA, so it needs four entries; for example, [1,0,0,0.5] gives
        // half-transparent red. A Color value is used as it is.
        if( actionInfo.paramType == "Vector3" ){
            object param_obj = props.GetProperty( json_obj, actionInfo.paramName, null );
            if( param_obj == null ){
                param = Vector3.zero;
            }
            else{
                param = props.GetVector3(param_obj);
            }
        }
        else if( actionInfo.paramType == "Color" ){
            object param_obj = props.GetProperty( json_obj, actionInfo.paramName, null );
            if( param_obj == null ){
                param = Color.white;
            }
            else if( param_obj is List<object> ){
                param = new Color(
                    props.GetFloat( ((List<object>)param_obj)[0] ),
                    props.GetFloat( ((List<object>)param_obj)[1] ),
                    props.GetFloat( ((List<object>)param_obj)[2] ),
                    props.GetFloat( ((List<object>)param_obj)[3] )
                );
            }
            else if( param_obj is Color ){
                param = param_obj;
            }
        }
        else if( actionInfo.paramType == "int" ){
            param = props.GetInt( props.GetProperty(json_obj, actionInfo.paramName, 0) );
        }
        else if( actionInfo.paramType == "float" ){
            param = props.GetFloat( props.GetProperty(json_obj, actionInfo.paramName, 0.0f) ); 
        }

        // resolve component
        object component = null;

        // GetComponent returns null when the target lacks the component, and that null is passed
        // straight to the tween method.
        if( type == "Transform" ){
            component = target.transform;
        }
        else if( type == "SpriteRenderer" ){
            component = target.GetComponent<SpriteRenderer>();
        }
        else if( type == "Image" ){
            component = target.GetComponent<UnityEngine.UI.Image>();
        }
        else if( type == "ColorMultiplier" ){
            component = target.GetComponent<ColorMultiplier>();
        }
        else if( type == "RectTransform" ){
            component = target.GetComponent<RectTransform>();
        }
        else if( type == "Graphic" ){
            component = target.GetComponent<UnityEngine.UI.Graphic>();
        }
        else if( type == "CanvasGroup" ){
            component = target.GetComponent<CanvasGroup>();
        }

        Tweener tweener = null;
        
        // Four-parameter methods receive the registered extra argument (snapping or RotateMode),
        // and three-parameter ones do not.
        if( actionInfo.method.GetParameters().Length == 4 ){
            tweener = (Tweener)actionInfo.method.Invoke(null, new object[]{ component, param, duration, actionInfo.defaultParam });            
        }
        else if( actionInfo.method.GetParameters().Length == 3 ){
            tweener = (Tweener)actionInfo.method.Invoke(null, new object[]{ component, param, duration });            
        }

        props.SetEase(tweener, ease_obj);
        // Appending makes this tween start after everything appended before it. With rel set, the
        // end value is treated as an offset from the start value.
        seq.Append( tweener.SetRelative(rel) );
    }

    private static void RegisterDefaultExtensions()
    {
        RegisterExtensionFunc("Wait", _p_Wait);
        RegisterExtensionFunc("Script", _p_Script);
        RegisterExtensionFunc("SubAction", _p_SubAction);
        RegisterExtensionFunc("Sequence", _p_Sequence);
        RegisterExtensionFunc("Parallel", _p_Parallel);
        RegisterExtensionFunc("Repeat", _p_Repeat);
        RegisterExtensionFunc("ForEach", _p_ForEach);
        RegisterExtensionFunc("ForEachParallel", _p_ForEachParallel);
        RegisterExtensionFunc("IfTrue", _p_IfTrue);
        RegisterExtensionFunc("IfFalse", _p_IfFalse);
    }
 
    /// <summary>
    /// The value is the pause length in seconds; for example, "Wait": 0.5 adds half a second of
    /// idle time.
    /// </summary>
    private static void _p_Wait(Sequence seq, ActionProps props, object obj)
    {
        float duration = props.GetFloat( obj );
        seq.AppendInterval( duration );
    }
    private static void _p_Script(Sequence seq, ActionProps props, object obj)
    {
        // The value must be a string naming a source that resolves to a System.Action, such as the
        // one ScriptProp supplies. Any other value, or a null result, appends nothing.
        System.Action forward = null;
        if( obj is string ){
            forward = (System.Action)props.GetFromSrc(props.GetString(obj), null);
        }
        if( forward != null ) seq.AppendCallback( ()=>forward() );
    }
    private static void _p_SubAction(Sequence seq, ActionProps props, object obj)
    {
        MultiOrderedDictionary json_obj = (MultiOrderedDictionary)obj;

        GameObject target = props.GetTargetGameObject(json_obj);
        string name = props.GetString( props.GetProperty(json_obj, "nam", string.Empty) );
        bool blk = (bool)props.GetProperty(json_obj, "blk", false);

        // "nam" names the source. An ActionObject produces a new converter through Create, while
        // an ActionConverter is used directly.
        object forward = props.GetFromSrc(name, null);


        ActionConverter sub_action = null;

        if( forward is ActionObject ){
            sub_action = ((ActionObject)forward).Create();
        }
        else if( forward is ActionConverter ){
            sub_action = (ActionConverter)forward;
        }

        if( sub_action == null ) return;

        // With "blk" true, the sub-sequence is nested, so the parent waits for it and its length
        // counts toward the parent's duration.
        if( blk ){
            Sequence sub_seq = sub_action.Sequence;
            seq.Append( sub_seq );
        }
        else{
            // Otherwise it is started independently when the parent reaches this point. If its
            // sequence has been killed meanwhile, it is rebuilt from the ActionObject first; a
            // killed plain ActionConverter is skipped.
            seq.AppendCallback(()=>{
                if( sub_action.Sequence == null && forward is ActionObject ) sub_action = ((ActionObject)forward).Create();
                if( sub_action.Sequence != null ) sub_action.Play();
            });
        }
    }

    private static void _p_Sequence(Sequence seq, ActionProps props, object obj)
    {
        MultiOrderedDictionary json_obj = (MultiOrderedDictionary)obj;
        
        // Entries are parsed in the dictionary's iteration order into the same sequence, so they
        // play one after another.
        foreach( DictionaryEntry entry in json_obj ){
            Parse(seq, props, (string)entry.Key, entry.Value);
        }
    }

    /// <summary>
    /// Every entry goes into its own sub-sequence inserted at time 0, so all of them start
    /// together. The block lasts as long as its longest entry: a 1 s Move and a 2 s Fade take 2 s.
    /// </summary>
    private static void _p_Parallel(Sequence seq, ActionProps props, object obj)
    {
        MultiOrderedDictionary json_obj = (MultiOrderedDictionary)obj;
        Sequence py = DOTween.Sequence();
        
        foreach( DictionaryEntry entry in json_obj ){

            Sequence subseq = DOTween.Sequence();
            Parse(subseq, props, (string)entry.Key, entry.Value);

            py.Insert(0, subseq);
        }

        seq.Append(py);
    }

    private static void _p_Repeat(Sequence seq, ActionProps props, object obj)
    {
        int count = 1;
        
        MultiOrderedDictionary json_obj = (MultiOrderedDictionary)obj;
        Sequence py = DOTween.Sequence();
        
        foreach( DictionaryEntry entry in json_obj ){
            // "cnt" can appear anywhere among the keys. It only sets the loop count (1 if absent)
            // and is not parsed as an action.
            if( (string)entry.Key == "cnt" ){
                count = props.GetInt(entry.Value);
                continue;
            }
            Parse(py, props, (string)entry.Key, entry.Value);
        }

        if( count < 0 ) count = -1;

        // 負の回数は無限ループ
        py.SetLoops( count );

        seq.Append(py);
    }

    /// <summary>
    /// "src" names a list of dictionaries, and it is required: without it, the list stays null. If
    /// the key appears more than once, the last one wins.
    /// </summary>
    private static void _p_ForEach( Sequence seq, ActionProps props, object obj )
    {
        MultiOrderedDictionary json_obj = (MultiOrderedDictionary)obj;

        List<Dictionary<string,object>> iterator = null;

        foreach( DictionaryEntry entry in json_obj ){
            if( (string)entry.Key != "src" ) continue;
            iterator = (List<Dictionary<string,object>>)props.GetFromSrc( (string)entry.Value, new List<Dictionary<string,object>>() );
        }

        foreach( Dictionary<string,object> obj_dict in iterator ){
            // Each element needs "self" or "$self", and the alias is written into the element
            // dictionary itself.
            if( ! obj_dict.ContainsKey("$self") ) obj_dict["$self"] = obj_dict["self"];

            // The element is pushed as the innermost scope, so the remaining keys resolve against
            // it. They are parsed once per element into the same sequence, so the elements run one
            // after another.
            props.Push( obj_dict );

            foreach( DictionaryEntry entry in json_obj ){
                if( (string)entry.Key == "src" ) continue;
                Parse(seq, props, (string)entry.Key, entry.Value);
            }

            props.Pop();
        }
    }

    /// <summary>
    /// Works like ForEach, except each element's actions go into a sub-sequence inserted at time 0,
    /// so all elements animate at once.
    /// </summary>
    private static void _p_ForEachParallel( Sequence seq, ActionProps props, object obj )
    {
        MultiOrderedDictionary json_obj = (MultiOrderedDictionary)obj;
        
        List<Dictionary<string,object>> iterator = null;

        foreach( DictionaryEntry entry in json_obj ){
            if( (string)entry.Key != "src" ) continue;
            iterator = (List<Dictionary<string,object>>)props.GetFromSrc( (string)entry.Value, new List<Dictionary<string,object>>() );
        }

        Sequence py = DOTween.Sequence();

        foreach( Dictionary<string,object> obj_dict in iterator ){
            if( ! obj_dict.ContainsKey("$self") ) obj_dict["$self"] = obj_dict["self"];

            props.Push( obj_dict );

            Sequence subseq = DOTween.Sequence();

            foreach( DictionaryEntry entry in json_obj ){
                if( (string)entry.Key == "src" ) continue;
                Parse(subseq, props, (string)entry.Key, entry.Value);
            }

            py.Insert(0, subseq);

            props.Pop();
        }

        seq.Append(py);
    }

    private static void _p_IfTrue(Sequence seq, ActionProps props, object obj )
    {
        MultiOrderedDictionary json_obj = (MultiOrderedDictionary)obj;

        // The condition is evaluated once, while the sequence is built, not when it plays; a
        // missing "cond" is read from 0.
        bool cond = props.GetBool( json_obj.Get("cond", 0) );

        if( cond == false ) return;
        
        foreach( DictionaryEntry entry in json_obj ){
            string key = (string)entry.Key;
            if( key == "cond" ) continue;
            Parse(seq, props, key, entry.Value);
        }


    }

    private static void _p_IfFalse(Sequence seq, ActionProps props, object obj )
    {
        MultiOrderedDictionary json_obj = (MultiOrderedDictionary)obj;

        // This mirrors IfTrue: the remaining keys are parsed only when the condition is false at
        // build time.
        bool cond = props.GetBool( json_obj.Get("cond", 0) );

        if( cond == true ) return;
        
        foreach( DictionaryEntry entry in json_obj ){
            string key = (string)entry.Key;
            if( key == "cond" ) continue;
            Parse(seq, props, key, entry.Value);
        }

    }
}

public static class ActionExtensions
{
    /// <summary>
    /// Registers the "bounce" ease and every project extension set. Names already taken by default
    /// extensions are replaced only if this runs after Initialize.
    /// </summary>
    public static void RegisterAll()
    {
        ActionConverter.RegisterEaseFunc("bounce", CustomEase.Bounce);
        AnimationActionExtension.Register();
        CharacterActionExtension.Register();
        GameContextActionExtension.Register();
        GameObjectActionExtension.Register();
        GameUIActionExtension.Register();
        MapObjectActionExtension.Register();
        ParticleActionExtension.Register();
        RotationControllerActionExtension.Register();
        ScreenActionExtension.Register();
        SoundActionExtension.Register();
        TransformActionExtension.Register();
        ViewCameraActionExtension.Register();
        WorldObjectActionExtension.Register();
    }
}

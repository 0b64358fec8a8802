using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <see cref="SkillControlBase"/>의 집합을 관리하는 클래스
/// </summary>
public sealed class SkillControls : MonoBehaviour
{
    /// <summary>
    /// 이 <see cref="SkillControls"/>가 관리하는 <see cref="SkillControlBase"/> 모음
    /// </summary>
    private readonly Dictionary<Type, SkillControlBase> controls_ = new Dictionary<Type, SkillControlBase>();


    /// <summary>
    /// 이 <see cref="SkillControls"/>를 초기화 함.
    /// </summary>
    public void Initialize(GameScene gameContext)
    {
        // Every control beneath this object is registered by its concrete type, so each type may
        // appear only once; a second control of the same type makes Dictionary.Add throw.
        var controls = GetComponentsInChildren<SkillControlBase>();

        foreach (var ctrl in controls)
            controls_.Add(ctrl.GetType(), ctrl);

        // Registration finishes before any Initialize call, so a control's OnInitialize can Find
        // its sibling controls.
        for (var i = 0; i < controls.Length; ++i)
            controls[i].Initialize(this, gameContext);
    }


    /// <summary>
    /// 이 <see cref="SkillControls"/>가 관리하는 <see cref="SkillControlBase"/>를 찾아냄.
    /// 성능을 위해 리턴값 체크를 생략하고 있으므로 '반드시' 존재하는 <see cref="SkillControlBase"/>에
    /// 대해서만 사용해야 함.
    /// </summary>
    public T Find<T>() where T : SkillControlBase
    {
        // A type that is not registered throws KeyNotFoundException, and there is no null
        // fallback.
        return (T)controls_[typeof(T)];
    }


    /// <summary>
    /// 이 <see cref="SkillControls"/>가 관리하는 <see cref="SkillControlBase"/>를 표시함.
    /// </summary>
    public void Show<T>() where T : SkillControlBase
    {

        Find<T>().Show();
    }


    /// <summary>
    /// 이 <see cref="SkillControls"/>가 관리하는 <see cref="SkillControlBase"/>를 감춤.
    /// </summary>
    public void Hide<T>() where T : SkillControlBase
    {
        Find<T>().Hide();
    }
}

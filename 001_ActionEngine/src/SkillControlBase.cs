using System;
using UnityEngine;

/// <summary>
/// 스킬 컨트롤 UI의 추상 클래스
/// </summary>
public abstract class SkillControlBase : EventBasedBehaviour, IGameTimeoutEvent
{
    /// <summary>
    /// 스킬이 성공적으로 사용되었을 때 호출됨
    /// </summary>
    public event Action OnUsed;


    /// <summary>
    /// 이 스킬 컨트롤 UI가 속한 스킬 컨트롤 매니저
    /// </summary>
    public SkillControls Controls { get; private set; }


    /// <summary>
    /// 이 스킬 컨트롤 UI가 속한 게임 컨텍스트
    /// </summary>
    public GameScene GameContext { get; private set; }


    /// <summary>
    /// 이 스킬 컨트롤 UI가 초기화될 때 호출됨.
    /// </summary>
    /// <param name="controls">이 스킬 컨트롤 UI가 속한 스킬 컨트롤 매니저</param>
    /// <param name="gameContext">이 스킬 컨트롤 UI가 속한 게임 컨텍스트</param>
    public void Initialize(SkillControls controls, GameScene gameContext)
    {
        // The controller and context are set before OnInitialize runs, so subclasses can use
        // Controls and GameContext from inside it.
        Controls = controls;
        GameContext = gameContext;
        IsVisible = false;

        // Timeouts reach this control from the moment it is initialized, but OnGameTimeout ignores
        // them while the control is hidden.
        gameContext.Listen<IGameTimeoutEvent>(this);
        OnInitialize();
    }


    public bool IsVisible { get; private set; }

    /// <summary>
    /// 이 스킬 컨트롤 UI를 표시함.
    /// </summary>
    public void Show()
    {
        // Show and Hide do nothing when the state would not change, so OnShow and OnHide never run
        // twice in a row.
        if (IsVisible)
            return;
        IsVisible = true;

        OnShow();
    }


    /// <summary>
    /// 이 스킬 컨트롤 UI를 숨김.
    /// </summary>
    public void Hide()
    {
        if (!IsVisible)
            return;
        IsVisible = false;

        OnHide();
    }


    /// <summary>
    /// 스킬을 사용하면 이 함수를 호출해야 함. 반드시 <see cref="OnUsed"/>
    /// 이벤트가 정확하게 호출되도록 하기 위해서임.
    /// </summary>
    protected void NotifyUsed()
    {
        // Local subscribers are told first, and the game-wide skill event is emitted after them.
        if (OnUsed != null) OnUsed();
        GameContext.Emit<ISkillControlEvent>(x => x.OnSkillUsed(this));
    }


    /// <summary>
    /// 이 컴포넌트가 초기화될 때 호출됨.
    /// </summary>
    protected abstract void OnInitialize();


    /// <summary>
    /// 이 스킬 컨트롤 UI가 표시될 때 호출됨.
    /// </summary>
    protected abstract void OnShow();


    /// <summary>
    /// 이 스킬 컨트롤 UI가 숨겨질 때 호출됨.
    /// </summary>
    protected abstract void OnHide();


    protected virtual void OnDestroy()
    {

    }


    /// <summary>
    /// 스킬 컨트롤 UI의 타임아웃(사용 요청 후 취소도 유저 입력도 없는 경우)이 발생했을 때 호출됨
    /// </summary>
    protected abstract void OnCancelled();


    public void OnGameTimeout()
    {
        // A timeout only cancels a control that is currently on screen.
        if (!IsVisible) return;

        OnCancelled();
    }
}

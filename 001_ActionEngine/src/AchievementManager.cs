/*
 * Tracks player achievement progress and announces completed achievements.
 * PrepareDataAndRegisterListeners builds one action per data row, grouped by the action's runtime
 * type, and subscribes to every unachieved player state. Game code calls the static Check<T>,
 * which asks each action of type T for a step increment, records it through the achievement
 * service and reports the new percentage to the social platform. When a state becomes achieved, a
 * toast is queued, or held back until UndeferAchievementAchieved releases its action name.
 * Initialize must run before preparing, since both steps use the service and provider it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Puppy.WorldData;
using UnityEngine;

public sealed class AchievementManager
{
    #region statics
    /// <summary>
    /// The constructor sets this field, and every static entry point goes through it, so an
    /// instance must be constructed before they are called.
    /// </summary>
    private static AchievementManager instance_ = null;

    /// <summary>
    ///   검증 작업이 필요하다면 사용한다.
    /// </summary>
    public static bool enabled = true;

    /// <summary>
    ///   주어진 액션 기준으로 업적을 확인한다.
    ///
    ///   객체가 전달되어야하는 경우 전달을 통해 처리한다.
    /// </summary>
    public static void Check<T>(object o = null) where T : AchievementActionBase
    {
        if (enabled == false)
        {
            return;
        }

        instance_._Check<T>(o);
    }
    #endregion

    #region methods
    private AchievementDataProvider provider_ = null;
    private PlayerAchievementService achievementService_ = null;

    readonly AchievementActionFactory actionFactory_ = new AchievementActionFactory();
    /// <summary>
    /// Keyed by each action's runtime type, which Check&lt;T&gt; matches with typeof(T); several
    /// data rows can share one type's list.
    /// </summary>
    readonly Dictionary<Type, List<AchievementActionBase>> actionsByName_ = new Dictionary<Type, List<AchievementActionBase>>();
    /// <summary>
    /// States currently subscribed with OnAchievementAchieved, kept so a later rebuild can
    /// unsubscribe them.
    /// </summary>
    readonly List<PlayerAchievementState> listenedStates_ = new List<PlayerAchievementState>();

    /// <summary>
    /// Action names whose achievement toasts are held back; a set, so repeated defers of one name
    /// count once.
    /// </summary>
    readonly HashSet<string> deferredAchievementActions_ = new HashSet<string>();
    readonly List<string> deferredAchievedAchievementsIds_ = new List<string>();

    public AchievementManager()
    {
        instance_ = this;
    }

    public void Initialize(PlayerStateManager playerStateManager, DataManager dataManager)
    {
        achievementService_ = playerStateManager.GetService<PlayerAchievementService>();
        provider_ = dataManager.GetProvider<AchievementDataProvider>();
    }
    public void PrepareDataAndRegisterListeners()
    {
        // Unsubscribing and clearing first lets this run again without double subscriptions or
        // duplicate actions per type.
        UnlistenForAchieving();
        actionsByName_.Clear();

        CreateActionsByData();

        ListenForAchieving();
    }

    public static void Test_CompleteAll()
    {
        instance_._CompleteAllNow();
    }
    public static void Test_Complete(string idx)
    {
        instance_._CompleteNow(idx);
    }
    /// <summary>
    /// Pushes every unachieved achievement by its full maxSteps; already achieved ones are skipped
    /// so they are not increased again.
    /// </summary>
    public void _CompleteAllNow()
    {
        int count = provider_.GetAllAchievementsCount();
        for (int i = 0; i < count; i++)
        {
            AchievementItemData item = provider_.GetItemWithIndex(i);
            PlayerAchievementState state = achievementService_.GetState(item.id);

            if (state.achieved == true)
            {
                continue;
            }

            _IncreaseAchievement(state.idx, item.maxSteps);
        }
    }
    public void _CompleteNow(string idx)
    {
        AchievementItemData item = provider_.GetItem(idx);
        if (item == null)
        {
            return;
        }

        _IncreaseAchievement(idx, item.maxSteps);
    }

    /// <summary>
    /// Rows with an empty actionName, or a name the factory returns null for, get no action. Data
    /// and state are set before Initialize because the action classes read Data.payload in
    /// OnInitialize and State in Check.
    /// </summary>
    private void CreateActionsByData()
    {
        for (int i = 0; i < provider_.Items.Count; i++)
        {
            AchievementItemData item = provider_.Items[i];
            string actionName = item.actionName;
            if (actionName == null || actionName.Length <= 0)
            {
                continue;
            }

            AchievementActionBase action = actionFactory_.CreateAction(actionName);
            if (action == null)
            {
                continue;
            }

            PlayerAchievementState state = achievementService_.GetState(item.id);
            action.SetData(item);
            action.SetState(state);
            action.Initialize();

            // 기본
            {
                Type type = action.GetType();
                List<AchievementActionBase> actions = null;
                // Rows whose actions share a class end up in one list and are all checked by the
                // same Check<T> call.
                if (actionsByName_.TryGetValue(type, out actions) == false)
                {
                    actions = new List<AchievementActionBase>();
                    actionsByName_.Add(type, actions);
                }

                actions.Add(action);
            }
        }
    }

    void UnlistenForAchieving()
    {
        for (int i = 0; i < listenedStates_.Count; ++i)
        {
            PlayerAchievementState state = listenedStates_[i];
            if (state != null)
            {
                state.Unlisten(OnAchievementAchieved);
            }
        }
        listenedStates_.Clear();
    }
    void ListenForAchieving()
    {
        for (int i = 0; i < provider_.Items.Count; i++)
        {
            // 해금된 업적에서는 이벤트 발생 시키지 않는다.
            // 발생시켜도 이벤트를 받아서 처리할 수 있는게 없다.
            AchievementItemData item = provider_.Items[i];
            PlayerAchievementState state = achievementService_.GetState(item.id);
            
            if (state.achieved == true)
            {
                continue;
            }

            state.Listen(OnAchievementAchieved);
            listenedStates_.Add(state);
        }
    }

    public void DeferAchievementAchieved(string actionName)
    {
        if (deferredAchievementActions_.Contains(actionName) == false)
        {
            deferredAchievementActions_.Add(actionName);
        }
    }
    /// <summary>
    /// Removing the name and then rescanning the pending list shows every held-back toast whose
    /// action is no longer deferred.
    /// </summary>
    public void UndeferAchievementAchieved(string actionName)
    {
        deferredAchievementActions_.Remove(actionName);
        ShowUndeferredAchievedAchievements();
    }
    void ShowUndeferredAchievedAchievements()
	{
        // A copy is iterated because shown ids are removed from the list inside the loop.
        string[] copyArray = deferredAchievedAchievementsIds_.ToArray();
        foreach (string idx in copyArray)
        {
            if (IsDeferredAchievement(idx) == true)
            {
                continue;
            }
            ShowAchievementAchived(idx);

            deferredAchievedAchievementsIds_.Remove(idx);
        }
	}

    /// <summary>
    /// Runs on every change of a subscribed state and ignores changes that do not mark it achieved.
    /// Once achieved, it unsubscribes, so each achievement raises its toast at most once per
    /// subscription.
    /// </summary>
    void OnAchievementAchieved(RecordBase state)
    {
        PlayerAchievementState achievementState = (PlayerAchievementState)state;
        if (achievementState.achieved == false)
        {
            return;
        }
        
        string achievementId = achievementState.idx;
        if (IsDeferredAchievement(achievementId) == true)
        {
            deferredAchievedAchievementsIds_.Add(achievementId);
        }
        else
        {
            ShowAchievementAchived(achievementState.idx);
        }

        state.Unlisten(OnAchievementAchieved);
    }


    /// <summary>
    /// 지연된 행동의 업적인가요
    /// </summary>
    /// <param name="idx">확인할 업적 id</param>
    /// <returns></returns>
    private bool IsDeferredAchievement(string idx)
    {
        // Deferral is per action name: the achievement's data row is looked up and its actionName
        // is checked against the deferred set.
        AchievementItemData item = provider_.GetItem(idx);

        // 지연된 액션이냐 아니냐를 판단합니다.
        if (deferredAchievementActions_.Contains(item.actionName))
        {
            return true;
        }
        return false;
    }
    private void ShowAchievementAchived(string idx)
    {
        AchievementItemData item = provider_.GetItem(idx);
        Toast.instance.Enqueue(
            Locale.Format("toast.achievement_achieved", item.LocalizedTitle),
            item.LocalizedDescription);
    }

    /// <summary>
    /// Skips achieved states and adds nothing for a zero or negative increment. Example: a star
    /// action whose state count is 3 sees a current total of 5, returns 2, and the state is
    /// increased by 2.
    /// </summary>
    private void _Check<T>(object o = null) where T : AchievementActionBase
    {
        Type type = typeof(T);
        List<AchievementActionBase> actions = null;
        if (actionsByName_.TryGetValue(type, out actions) == false)
        {
            return;
        }

        int size = actions.Count;
        for (int i = 0; i < size; i++)
        {
			AchievementActionBase action = actions[i];
            PlayerAchievementState state = action.State;

            if (state.achieved == true)
            {
                continue;
            }

            int increment = action.Check(o);
            if (increment <= 0)
            {
                continue;
            }

            _IncreaseAchievement(state.idx, increment);
        }
    }

    /// <summary>
    /// Records the increment through the player achievement service, then reports the state's new
    /// progress to the social platform.
    /// </summary>
    private void _IncreaseAchievement(string idx, int increment)
    {
        achievementService_.IncreaseAchievement(idx, increment, true);

        ReportProgressToSocialPlatform(idx);
    }

    public void SyncWithPlatform()
    {
        int count = provider_.GetAllAchievementsCount();
        for (int i = 0; i < count; i++)
        {
            AchievementItemData item = provider_.GetItemWithIndex(i);
            string id = item.id;

            ReportProgressToSocialPlatform(id);
        }
    }

    /// <summary>
    /// Sends nothing unless the local user is authenticated, the state has a positive count and the
    /// item has a non-empty googleId.
    /// </summary>
    private void ReportProgressToSocialPlatform(string achievementId)
    {
        if (Social.localUser.authenticated == false)
        {
            return;
        }

        PlayerAchievementState state = achievementService_.GetState(achievementId);
        if (state.count <= 0)
        {
            return;
        }

        AchievementItemData item = provider_.GetItem(achievementId);
        int maxSteps = item.maxSteps;
        // Progress is count over maxSteps scaled to a percentage: 3 of 10 steps gives 0.3, which
        // is reported as 30.0.
        float normalizedPercentage = (float)state.count / (float)maxSteps;

        // The achievement id is overwritten by googleId, so only the platform id is sent.
        string playGamesId = achievementId;
        playGamesId = item.googleId;

        if (playGamesId == null || playGamesId.Length <= 0)
        {
            return;
        }

        double percentComplete = normalizedPercentage * 100D;
        Social.ReportProgress(playGamesId, percentComplete, null);
    }

    /// <summary>
    ///   구글 플레이 게임즈와 애플 게임 센터 등의 GUI를 보여준다.
    /// </summary>
    public static void OpenPlatformUI()
    {
        instance_._OpenPlatformUI();
    }
    /// <summary>
    /// Three conditions count as not logged in: no active social platform, no local user, or an
    /// unauthenticated user.
    /// </summary>
    public void _OpenPlatformUI()
    {
		// 로그인 상태가 아니면 경고 안내문 표시해줌.
		bool notLoggedIn = Social.Active == null || Social.localUser == null || !Social.localUser.authenticated;
		if (notLoggedIn)
		{
			UIHelper.OpenNegativeMessage("etc.not_logged_in_play_games");
			return;
		}

        Social.ShowAchievementsUI();
    }
    #endregion
}

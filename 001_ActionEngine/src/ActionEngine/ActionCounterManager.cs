/*
 * Keeps one counter object per counter type for a game scene and saves or restores their values as
 * one dictionary. Initialize must run first: each counter reads the scene through this manager
 * while its OnInitialize hook runs inside Create. Create then restores saved values, if any, and
 * registers the counter. SaveState lets every counter, in creation order, write its own keys into
 * one shared dictionary. Counters report changes by emitting integer message ids through their own
 * event registry.
 */
namespace ActionEngine
{
    using System;
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// 액션엔진 수집기 매니저
    /// </summary>
    public sealed class ActionCounterManager
	{
        public GameScene GameContext
        {
            get;
            private set;
        }

		/// <summary>
		/// savedState may be null. Create then skips restoring, and every counter keeps the values
		/// its OnInitialize set.
		/// </summary>
		public void Initialize(GameScene gameContext, Dictionary<string, object> savedState)
		{
			GameContext = gameContext;
            savedState_ = savedState;
		}

		public bool Exists<T>() where T : ActionCounterBase
		{
			return counters_.ContainsKey(typeof(T));
		}

		/// <summary>
		/// Restoring comes after Initialize, so saved values overwrite the starting values set in
		/// OnInitialize. Creating the same type twice replaces the map entry, but the list keeps
		/// both instances.
		/// </summary>
		public T Create<T>() where T : ActionCounterBase, new()
		{
			var counter = new T();
			counter.Initialize(this);

			if (!ReferenceEquals(this.savedState_, null)) {
				counter.RestoreState(this.savedState_);
			}

			counters_[typeof(T)] = counter;
			countersList_.Add(counter);
			return counter;
		}

		/// <summary>
		/// Indexing the dictionary throws KeyNotFoundException for a type never created. Check
		/// Exists first when that can happen.
		/// </summary>
		public T Find<T>() where T : ActionCounterBase
		{
			return (T)counters_[typeof(T)];
		}

        /// <summary>
        /// 액션카운터에 저장된 세이브 값을 딕셔너리로 반환한다
        /// </summary>
		public Dictionary<string, object> SaveState()
		{
			var currentState = new Dictionary<string, object>();
			// Walks the list rather than the map so the save order follows creation order.
			for (int i = 0; i < countersList_.Count; ++i) {
				countersList_[i].SaveState(currentState);
			}
			return currentState;
		}

		private System.Collections.Generic.Dictionary<string, object> savedState_;
		/// <summary>
		/// The map gives lookup by exact type for Find and Exists. The list keeps creation order
		/// for SaveState.
		/// </summary>
		private readonly Dictionary<Type, ActionCounterBase> counters_ = new Dictionary<Type, ActionCounterBase>();
		private readonly List<ActionCounterBase> countersList_ = new List<ActionCounterBase>();
	}

    /// <summary>
    /// 수집기
    /// </summary>
	public abstract class ActionCounterBase
	{
        public GameScene GameContext
        {
            get
            {
                return parent_.GameContext;
            }
        }

		/// <summary>
		/// Sets parent_ before OnInitialize because subclasses read GameContext, which goes through
		/// parent_, inside that hook.
		/// </summary>
		public void Initialize(ActionCounterManager parent)
		{
			parent_ = parent;
			OnInitialize();
		}

        /// <summary>
        /// 현재 상태를 세이브 값에 저장한다
        /// </summary>
        public virtual void SaveState(Dictionary<string, object> savedState)
		{
		}

        /// <summary>
        /// 저장된 세이브 값을 불러온다
        /// </summary>
		public virtual void RestoreState(Dictionary<string, object> savedState)
		{
		}

		/// <summary>
		/// Listeners are keyed by the subclass's message constants, such as ON_UPDATE or ON_CHANGE.
		/// </summary>
		public void Listen(int messageId, System.Action listener)
		{
			eventRegistry_.Listen(messageId, listener);
		}
		
		public void Unlisten(int messageId, System.Action listener)
		{
			eventRegistry_.Unlisten(messageId, listener);
		}

		protected void Emit(int messageId)
		{
			eventRegistry_.Emit(messageId);
		}

		protected abstract void OnInitialize();

		private ActionCounterManager parent_;
		private EventRegistry<int> eventRegistry_ = new EventRegistry<int>();
	}
}

/*
 * Limits view rotations per phase using the map's rotationLimit. Only view changes reported with
 * changed true add to the count. Calling base.OnInitialize first loads the limit and registers
 * phase-change handling.
 */
namespace ActionEngine
{
	using UnityEngine;

	// 회전 횟수 수집기
	public sealed class RotationPhaseActionCounter : LimitedPhaseActionCounterBase, IEventBase, IGameEvent, IRotationEvent
	{
		public RotationPhaseActionCounter()
		{

		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			GameContext.Listen<IRotationEvent>(this);
		}

		protected override int ParseLimit(MapLimitData limitData)
		{
			return limitData.rotationLimit;
		}

		public void OnObstacleFound()
		{
		}
				
		public void OnRotationEnd(UnityEngine.Vector3 angle)
		{
		}
		
		public void OnRotationStart()
		{
		}

        public void OnViewTypeChanged(ViewType viewType, bool changed)
        {
            if (!changed) {
                return;
            }
            
			IncreaseCount();
        }
	}
}

/*
 * Holds boss and player health for a boss fight. Reset and both Add methods emit ON_UPDATE after
 * changing a value. Add methods take signed amounts and do no clamping, so health can go below
 * zero.
 */
namespace ActionEngine
{
	// 보스전 체력 수집기
	public sealed class BossScoreActionCounter : ActionCounterBase
	{        
		public int BossHealth 			{ get; private set; }
        public int PlayerHealth          { get; private set; }

        public const int ON_UPDATE = 0;

		public BossScoreActionCounter()
		{

		}
		
		protected override void OnInitialize()
		{

		}

		public void Reset(int bossHealth, int playerHealth)
		{
			BossHealth = bossHealth;
            PlayerHealth = playerHealth;

			Emit(ON_UPDATE);
		}

        public void AddBossHealth(int health)
        {
            BossHealth += health;
             
            Emit(ON_UPDATE);
        }

        public void AddPlayerHealth(int health)
        {
            PlayerHealth += health;

            Emit(ON_UPDATE);
        }
    }
}

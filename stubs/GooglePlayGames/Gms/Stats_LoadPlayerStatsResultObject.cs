// Stand-in for Google Play services (Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject, a JNI binding of the Play Games plugin): plain, holds a status and the stats.
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult
    {
        readonly Status status_;
        readonly PlayerStats playerStats_;

        public Stats_LoadPlayerStatsResultObject(Status status, PlayerStats playerStats)
        {
            status_ = status;
            playerStats_ = playerStats;
        }

        public Status getStatus()
        {
            return status_;
        }

        public PlayerStats getPlayerStats()
        {
            return playerStats_;
        }
    }
}

/*
 * Declares a result type that extends Result with one extra method returning player stats.
 */
using System.Runtime.CompilerServices;
using System.Security;
using Com.Google.Android.Gms.Common.Api;


namespace Com.Google.Android.Gms.Games.Stats
{
    // Generated from com.google.android.gms.games.stats.Stats.LoadPlayerStatsResult
    public interface Stats_LoadPlayerStatsResult : Result
    {
        PlayerStats getPlayerStats();
    }
}

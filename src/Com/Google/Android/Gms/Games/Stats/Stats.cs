/*
 * Declares one call that takes a client and a flag and returns a pending result carrying player
 * stats.
 */
using System.Runtime.CompilerServices;
using System.Security;
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
    // Generated from com.google.android.gms.games.stats.Stats
    public interface Stats
    {
        PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
    }
}

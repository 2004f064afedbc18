/*
 * Wraps Google Play Games sign-in. Activate builds a default configuration and registers the
 * platform, with debug logging in debug builds. Authenticate runs the callback at once if the
 * local user is already signed in. Otherwise it signs in and, on success, runs the callback and
 * then OnConnected, so that event fires only after a fresh sign-in.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace Cytazo
{
  public class ConnectionManager
  {
    public static GameEvents.SimpleDelegate OnConnected;

    public static bool IsConnected () {
      return Social.localUser.authenticated;
    }

    public static void Activate () {
      PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
      PlayGamesPlatform.InitializeInstance (config);

      if (Debug.isDebugBuild) PlayGamesPlatform.DebugLogEnabled = true;
      PlayGamesPlatform.Activate();
    }

    public static void Authenticate (System.Action OnComplete) {
      if (Social.localUser.authenticated) {
        OnComplete.Invoke();
      }
      else {
        Social.localUser.Authenticate((bool success) => {
          if (success) {
            Debug.Log("Successfully authenticated with Social.localUser.Authenticate()");
            OnComplete.Invoke();
            if (OnConnected != null) OnConnected.Invoke();
          }
          else {
            // On failure neither the callback nor OnConnected is invoked.
            Debug.LogError("Failed to authenticate with Social.localUser.Authenticate()");
          }
        });
      }
    }
  }
}

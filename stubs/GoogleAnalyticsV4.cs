// Stands in for the Google Analytics plug-in's GoogleAnalyticsV4 component: each event is logged as "[ga] ...".
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        EngineHost.Log($"[ga] {eventCategory} / {eventAction} / {eventLabel} / {value}");
}

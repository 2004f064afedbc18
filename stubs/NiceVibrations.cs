// Stands in for the Nice Vibrations haptics plug-in (MoreMountains.NiceVibrations) and the device it drives.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, MediumImpact }

    public static class MMVibrationManager
    {
        /// <summary>The device's Android SDK level, a host setting.</summary>
        public static int SDKVersion = 28;

        public static int AndroidSDKVersion() => SDKVersion;
        public static void Haptic(HapticTypes type) => EngineHost.Log("[haptic] " + type);
        public static void iOSInitializeHaptics() { }
    }
}

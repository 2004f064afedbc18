/*
 * Plays a haptic pattern through NiceVibrations, skipping it when the reported Android SDK version
 * is below 26.
 */
using System . Collections ;
using System . Collections . Generic ;
using UnityEngine ;
using EasyMobile ;
using MoreMountains . NiceVibrations ;

public static class Utils
{
    public static void Haptic (HapticTypes type)
    {
        if ( MMVibrationManager . AndroidSDKVersion ( ) < 26 ) { return ; } 
        MMVibrationManager . Haptic (type);
    }
}

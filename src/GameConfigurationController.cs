/*
 * Applies saved orientation and audio settings on Awake and stores later changes in PlayerPrefs.
 * On the first run the orientation is chosen by screen size and recorded. Later runs restore the
 * stored choice and restrict autorotation to that orientation family. Audio is switched through
 * AudioListener.volume, and iOS haptics are initialized last.
 */
using Cytazo;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class GameConfigurationController : MonoBehaviour {

	private static string ORIENTATION_LANDSCAPE_KEY = "Supernode.Orientation.03a";
	private static string AUDIO_ON_KEY = "Supernode.Audio.03a";

	[Tooltip("In inches.")]
	public float MaxDeviceDiagonalForPortraitMode = 6.5f;

	public static float DeviceDiagonalSizeInInches () {
		// Pixels divided by dpi gives inches: 1080x1920 at 400 dpi is 2.7 by 4.8, a diagonal near
		// 5.5, below the 6.5 default, so portrait.
		float screenWidth = Screen.width / Screen.dpi;
		float screenHeight = Screen.height / Screen.dpi;
		float diagSizeInInches = Mathf.Sqrt (Mathf.Pow (screenWidth, 2) + Mathf.Pow (screenHeight, 2));
		Debug.Log ("Device size in inches: " + diagSizeInInches);
		return diagSizeInInches;
	}

	void Awake () {
		bool isLargeScreen = DeviceDiagonalSizeInInches () > MaxDeviceDiagonalForPortraitMode;

		if (!PlayerPrefs.HasKey (ORIENTATION_LANDSCAPE_KEY)) {
			Screen.orientation = isLargeScreen ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
			PlayerPrefs.SetInt (ORIENTATION_LANDSCAPE_KEY, Screen.orientation == ScreenOrientation.LandscapeLeft ? 1 : 0);
		} else {
			bool isOrientationLandscape = PlayerPrefs.GetInt (ORIENTATION_LANDSCAPE_KEY, isLargeScreen ? 1 : 0) == 1;
			SetOrientationLandscape (isOrientationLandscape);
		}

		// Both branches above have written the orientation key by now, so the result comes from
		// the stored audio flag, defaulting to on.
		SetAudioOn (!PlayerPrefs.HasKey (ORIENTATION_LANDSCAPE_KEY) || PlayerPrefs.GetInt (AUDIO_ON_KEY, 1) == 1);

		MMVibrationManager.iOSInitializeHaptics ();
	}

	public virtual bool IsOrientationLandscape () {
		// Reports landscape when no key exists; Awake writes the key before other callers normally
		// read it.
		return PlayerPrefs.GetInt (ORIENTATION_LANDSCAPE_KEY, 1) == 1;
	}

	public virtual bool IsAudioOn () {
		return PlayerPrefs.GetInt (AUDIO_ON_KEY, 1) == 1;
	}

	public virtual void SetOrientationLandscape (bool setToLandscape) {
		if (setToLandscape) {
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;

			Screen.orientation = ScreenOrientation.LandscapeLeft;
		} else {
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = true;

			Screen.orientation = ScreenOrientation.Portrait;
		}

		PlayerPrefs.SetInt (ORIENTATION_LANDSCAPE_KEY, setToLandscape ? 1 : 0);
	}

	public virtual void SetAudioOn (bool setToAudioOn) {
		AudioListener.volume = setToAudioOn ? 1 : 0;

		PlayerPrefs.SetInt (AUDIO_ON_KEY, setToAudioOn ? 1 : 0);
	}
}

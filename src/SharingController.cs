/*
 * Saves a screenshot when the game-over-registered event fires and exposes its path, which stays
 * empty until the first save. The event handlers are added in Start and removed in OnDisable. The
 * save waits for the end of the frame so that the captured image holds the fully rendered frame.
 */
using System . Collections ;
using UnityEngine ;
using EasyMobile ;

public class SharingController : MonoBehaviour
{
	private string screenshotName = "PowernodeScreenshot" ; 
	private string screenshotPath = string.Empty ; 

	public string ScreenshotPath ( )
	{
		return screenshotPath ; 
	}

	// Use this for initialization
	void Start ( )
	{
		GameEvents . OnGameOverRegistered += HandleGameOverRegistered ; 
		GameEvents . OnGameOverCompleted += HandleGameOverCompleted ; 
	}

	void OnDisable ( )
	{
		// Unsubscribing keeps the static events from calling a disabled or destroyed controller.
		GameEvents . OnGameOverRegistered -= HandleGameOverRegistered ; 
		GameEvents . OnGameOverCompleted -= HandleGameOverCompleted ; 
	}

	private void HandleGameOverRegistered ( int value )
	{
		StartCoroutine ( TakeScreenshotCoroutine ( ) ) ; 
	}

	private IEnumerator TakeScreenshotCoroutine ( )
	{
		yield return new WaitForEndOfFrame ( ) ; 
		screenshotPath = Sharing . SaveScreenshot ( screenshotName ) ; 
	}

	private void HandleGameOverCompleted ( int value )
	{
	}
}

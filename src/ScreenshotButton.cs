/*
 * Shares the screenshot saved by a SharingController in the scene, using a fixed title and
 * message, when a share is requested.
 */
using UnityEngine ;
using EasyMobile ;

public class ScreenshotButton : MonoBehaviour
{
	private SharingController sharingController ; 
    // Use this for initialization
    void Start()
    {
        sharingController = FindObjectOfType < SharingController > ( ) ; 
    }

    public virtual void HandleShareRequested ( )
    {
        // The check skips a missing or destroyed controller, and an empty path means no screenshot
        // has been saved yet.
        if ( sharingController && sharingController . ScreenshotPath ( ) != string . Empty )
        {
            Sharing . ShareImage ( sharingController.ScreenshotPath() , "Powernode" , "Check out my map in Powernode!" ) ; 
        }
    }
}

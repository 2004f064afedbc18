/*
 * Runs one energy sink. Its energy bar drains every frame and is topped up by each received item
 * whose value matches the node's. After numItems matching items, the node is deleted. When a bar
 * reaches zero, the first sink to get there starts the level controller's game over. Below the
 * low-power threshold, a shaking alert and a pulsing ring with an alarm sound appear. Static
 * fields shared by all sinks collect the lowest bar each frame, and the first LateUpdate uses that
 * value to tint the camera background once per frame.
 */
using System . Collections ;
using System . Collections . Generic ;
using UnityEngine ;
using DG . Tweening ;
using MoreMountains . NiceVibrations ;
using UnityEngine . UI;
using Supernode ;

public class SinkNode : MonoBehaviour
{
	/// <summary>
	/// Fill amount lost per second: at 0.01, a full bar empties in 100 seconds with no refills.
	/// </summary>
	public float sinkSpeed = 0.01f ; 
	/// <summary>
	/// Fill added for each matching item; Image.fillAmount is clamped to 0..1, so any refill above
	/// a full bar is lost.
	/// </summary>
	public float refillAmount = 0.05f ; 
	/// <summary>
	/// Matching items needed to complete the sink, and also the divisor for the progress bar: 3 of
	/// 10 items shows 0.3.
	/// </summary>
	public int numItems = 10 ;
	public float lowPowerAlertThreshold = 0.33f ; 
	public SpriteRenderer lowPowerAlert ; 
	public SpriteRenderer circleEffect ;
	private Node node ;
	private TextMesh text ;
	private float timeLastItemReceived ; 
	[HideInInspector]
	public int itemsReceivedCount = 0 ;
	public Image sliderEnergyLeft ;
	public Image sliderItemsReceived ;
	[Space]
	public Color sliderEnergyColor = Color . red ;
	public Color sliderEnergyRefillColor = Color . green ;
	public ParticleSystem particleSystemRefill ;
	private LevelController levelController ; 
	
	private Tweener circleEffectFadeTween;
	private Tweener circleEffectScaleTween ; 

	/// <summary>
	/// Shared by all sinks: each Update sets it to false and the first LateUpdate sets it to true,
	/// so the background is recomputed once per frame.
	/// </summary>
	private static bool updatedBackground = false ; 
	/// <summary>
	/// Lowest energy fill among all sinks this frame; it is reset to 1 after each background
	/// update.
	/// </summary>
	private static float minSliderValue = 1f ; 
	/// <summary>
	/// Last frame's lowest fill, used to restore the plain background once every alert has ended.
	/// </summary>
	private static float prevMinSliderValue = 1f ; 

	/// <summary>
	/// Static, so only the first sink to run dry starts game over. Each sink clears it in Start, so a
	/// new level can end again; no sink starts once a game is over.
	/// </summary>
	private static bool gameOver = false ; 

    // Use this for initialization
    void Start ( )
    {
    	gameOver = false ; 
    	node = GetComponent < Node > ( ) ;
		levelController = FindObjectOfType < LevelController > ( ) ;

		sliderEnergyLeft . fillAmount = 1f ;
		sliderItemsReceived . fillAmount = 0f ;
		sliderEnergyLeft . color = sliderEnergyColor ;

		float angle = 5f ; 
		// Starts tilted by -5 degrees and swings to +5 over 1.6 seconds, yoyoing forever until the
		// sink completes.
		sliderItemsReceived . transform . rotation = Quaternion . Euler ( -Vector3 . forward * angle ) ; 
		sliderItemsReceived . transform . DORotate ( Vector3 . forward * angle , 1.6f )
		                                . SetEase ( Ease . InOutSine ) 
		                                . SetLoops ( -1 , LoopType . Yoyo ) ; 
    }

    public void ReceiveItem ( ChargeItem item )
    {
    	// Items whose value differs from the node's are ignored and are not destroyed here.
    	if ( node . value != item . value ) { return ; }

    	levelController . IncreaseScore ( ) ; 
    				
    	// Destroy item
    	Destroy ( item . gameObject ) ; 

    	// Update UI
		sliderEnergyLeft . DOFillAmount ( sliderEnergyLeft . fillAmount + refillAmount , 0.1f ) ; 
		itemsReceivedCount++ ; 
		// The float cast avoids integer division, which would show 0 until the last item arrived.
		sliderItemsReceived . DOFillAmount ( (float) itemsReceivedCount / numItems , 0.1f ) ; 
		// Flashes the refill color, then fades back to the normal color over 3 seconds.
		sliderEnergyLeft . DOColor ( sliderEnergyRefillColor , 0.2f )
						 . OnComplete ( () => sliderEnergyLeft . DOColor ( sliderEnergyColor , 3f ) ) ; 

		particleSystemRefill . Play ( ) ;
		transform . DOShakeScale ( 1f , 0.2f , 5 , 90 ) ;
		sliderEnergyLeft . transform . DOScale ( Vector3 . one * 1.1f , 0.2f )
		                             . SetLoops ( 2 , LoopType . Yoyo ) ; 

		// delete node and satellite
    	if ( itemsReceivedCount >= numItems )
    	{
    		AudioController . GetInstance ( ) . PlayOneShot ( AudioController . GetInstance ( ) . sinkCompleteSound ) ;

			// Stops the endless tilt tween before the node is deleted.
			sliderItemsReceived . transform . DOKill ( ) ; // cancel rotation anim

    		node . DeleteNode ( ) ; 
    	}
    	else
    	{
    		AudioController . GetInstance ( ) . PlaySwallowSound ( ) ; 
    	}
    }

    void Update ( )
    {
    	// Energy of circuit
    	sliderEnergyLeft . fillAmount -= sinkSpeed * Time . deltaTime ; 
    	// Since gameOver is static, only the first sink to reach zero in a level starts game over,
    	// and it also stops the ring loops and completes the ring sprite's tweens.
    	if ( sliderEnergyLeft . fillAmount <= 0f )
    	{
    		if ( !gameOver )
    		{
    			gameOver = true ; 
    			StartCoroutine ( levelController . HandleGameOver ( ) ) ;
    			circleEffectFadeTween . SetLoops ( 1 ) ; 
    			circleEffectScaleTween . SetLoops ( 1 ) ; 
    			DOTween . Kill ( circleEffect , true ) ;
    		}
    	}

    	// alert UI
    	if ( sliderEnergyLeft . fillAmount < lowPowerAlertThreshold )
    	{
	    	Color color = Color . white ; 
	    	// Alpha rises as energy falls. With a threshold of 0.33, a fill of 0.23 or more gives
	    	// 0 and a fill of 0.1 or less gives 1; a fill of 0.165 gives 0.5.
	    	color . a = 1f - Mathf . InverseLerp ( 0.1f , lowPowerAlertThreshold - 0.1f , sliderEnergyLeft . fillAmount ) ; 
			lowPowerAlert . color = color ; 
    	}


    	// The activeSelf check means this block runs only when the alert turns on, rather than
    	// creating new tweens every frame.
    	if ( !lowPowerAlert . gameObject . activeSelf && sliderEnergyLeft . fillAmount < lowPowerAlertThreshold )
    	{
    		lowPowerAlert . gameObject . SetActive ( true ) ; 
			// SetUpdate(true) makes the shakes ignore Time.timeScale, so they keep running when
			// time is scaled down.
			lowPowerAlert . transform . DOShakePosition ( 20f , 0.1f , 50 , 180f , false , true )
		             							. SetUpdate ( true )
											    . SetLoops ( -1 ) ; 
			lowPowerAlert . transform . DOShakeScale ( 20f , 0.1f , 50 , 180f , false )
			                          .  SetUpdate ( true )
											    . SetLoops ( -1 ) ; 

			circleEffect . transform . localScale = Vector3 . one * 3f ; 
			circleEffect . gameObject . SetActive ( true ) ; 
			Color color = circleEffect . color ; 
			color . a = 1f ; 
			circleEffect . color = color ;
			float ringPeriod = 1.5f ; 
			circleEffectFadeTween = circleEffect . DOFade ( 0f , ringPeriod )
								 . SetUpdate ( false )
								 . SetLoops ( -1 ) ; 
			// From() makes the ring grow from zero to its 3x scale in each 1.5-second cycle while
			// its alpha fades to 0.
			circleEffectScaleTween = circleEffect . transform . DOScale ( Vector3 . zero , ringPeriod )
												. From ( )
												. SetUpdate ( false )
							 					. SetEase ( Ease . OutExpo )
												. SetLoops ( -1 ) ;
			// Each ring cycle plays the alarm, vibrates unless the game is over, and speeds up
			// both ring tweens. With a threshold of 0.33, a fill of 0.165 gives alarmProgress 0.5
			// and a speed of 2; an empty bar gives a speed of 3.
			circleEffectScaleTween . OnStepComplete ( () => 
			{
				AudioController . GetInstance ( ) . PlayOneShot ( AudioController . GetInstance ( ) . alarmSound ) ;
				if ( !gameOver ) { Utils . Haptic (HapticTypes . Warning) ; }

				float alarmProgress = ( lowPowerAlertThreshold - sliderEnergyLeft . fillAmount ) / lowPowerAlertThreshold ; 
				circleEffectFadeTween . timeScale = Mathf . Lerp ( 1f , 3f , alarmProgress ) ; 
				circleEffectScaleTween . timeScale = circleEffectFadeTween . timeScale ; 
			} ) ;

			AudioController . GetInstance ( ) . PlayOneShot ( AudioController . GetInstance ( ) . alarmSound ) ;
    	}
    	// Turns the alert off once refills lift the energy back to the threshold: it completes the
    	// alert's tweens, then fades the ring out before hiding it.
    	if ( lowPowerAlert . gameObject . activeSelf && sliderEnergyLeft . fillAmount >= lowPowerAlertThreshold )
    	{
    		lowPowerAlert . gameObject . SetActive ( false ) ;
    		lowPowerAlert . transform . DOKill ( true ) ;
    		circleEffect . DOKill ( true ) ; 
    		circleEffect . transform . DOKill ( true ) ;
			circleEffect . DOFade ( 0f , 0.2f )
			             . OnComplete ( () => circleEffect . gameObject . SetActive ( false ) ) ; 
    	}

    	// Feeds the shared minimum that LateUpdate reads.
    	minSliderValue = Mathf . Min ( minSliderValue , sliderEnergyLeft . fillAmount ) ; 
    	updatedBackground = false ; 
    }

    void LateUpdate ( )
    {
    	if ( updatedBackground ) { return ; }
    	updatedBackground = true ; 

    	// Tints up to 20% toward the electricity color. A minimum of 0.1 or less gives a 0.2
    	// blend; a minimum of 0.215 with a threshold of 0.33 gives a strength of 0.5 and a 0.1
    	// blend.
    	if ( minSliderValue < lowPowerAlertThreshold )
    	{
    		float tintStrength = 1f - Mathf . InverseLerp ( 0.1f , lowPowerAlertThreshold , minSliderValue ) ; 
    		Color bgColor1 = Settings . GetInstance ( ) . almostWhiteColor ; 
    		Color bgColor2 = Settings . GetInstance ( ) . electricityColor ; 
    		Camera . main . backgroundColor = Color . Lerp ( bgColor1 , bgColor2 , tintStrength * 0.2f ) ; 
    	}
    	else if ( prevMinSliderValue < lowPowerAlertThreshold )
    	{
			// Runs on the first frame after every sink is back at or above the threshold,
			// restoring the plain background.
			Camera . main . backgroundColor = Settings . GetInstance ( ) . almostWhiteColor ; 
    	}

    	prevMinSliderValue = minSliderValue ; 
    	minSliderValue = 1f ; 
    }
    
}

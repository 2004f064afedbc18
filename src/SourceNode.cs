/*
 * Spawns a charge item of the node's value on a fixed period aligned to multiples of timeout and
 * sends it along the node's outgoing edges. A progress bar grows toward each next spawn. The
 * designated coordinator also plays the spawn sound and dispatches the global spawn event. Every
 * other source turns its bar to the UI color 15 seconds before its lifetime ends, then deletes its
 * node.
 */
using System . Collections ;
using System . Collections . Generic ;
using UnityEngine ;
using DG.Tweening ;
using Supernode ;

[RequireComponent(typeof(Node))]
public class SourceNode : MonoBehaviour
{
    public float timeout = 3f ;
    public float lifetime = 150f ;
    public bool isDesignatedGlobalCoordinator = false ; 
    public SpriteRenderer spawnProgressbar ; 
    private float nextSpawnTime ; 
    private float startTime ; 
    private float spawnProgressbarDefaultScale = 1f ;
    private Node node ; 

    private bool isDestructionAnimationStarted = false ; 
    /// <summary>
    /// Static, so all sources share one lookup of the level start controller.
    /// </summary>
    private static LevelStartController _levelStartController  ;

    // Use this for initialization
    void Start ( )
    {
    	node = GetComponent < Node > ( ) ;

        if ( _levelStartController == null )
        {
            _levelStartController = FindObjectOfType < LevelStartController > ( ) ; 
        }

    	// color
    	SpriteRenderer sr = GetComponent < SpriteRenderer > ( ) ; 
    	sr . color = Settings . GetInstance ( ) . GetColorForValue ( node.value ) ;

    	// spawn progressbar
        spawnProgressbarDefaultScale = spawnProgressbar . transform . localScale . x ; 
        spawnProgressbar . transform . localScale = Vector3 . zero ; 
    	StartSpawn ( ) ; 
    }

    private void StartSpawn ( )
    {
    	startTime = Time . time ; 
    	// Rounds up to the next multiple of timeout so that all sources spawn in step: at time 7.2
    	// with a timeout of 3, the next spawn is at 9.
    	nextSpawnTime = Time . time - Time . time % timeout + timeout ; 
    }

    // Update is called once per frame
    void Update ( )
    {
        // spawn item
        if ( Time . time > nextSpawnTime )
        {
            if ( isDesignatedGlobalCoordinator ) 
            {
                if ( Edge . edgeCount > 0 ) { AudioController.GetInstance ( ) . PlaySpawnSound ( ) ; }
                GameEvents . Dispatch ( GameEvents . ChargeSpawn ) ;
            }

            nextSpawnTime = Time . time - Time . time % timeout + timeout ; 
            
            // Items are created only when the node has an outgoing connection, but the spawn time
            // still advances either way.
            if ( node . outgoing . Count > 0 )
            {
                //progressbar anim
                spawnProgressbar . transform . DOKill ( ) ;
                // Shrinks the bar to zero, then regrows it over the rest of the period so it is
                // full at the next spawn; once the destruction animation has started, it regrows
                // to 1.6 times its default size.
                spawnProgressbar . transform . DOScale ( Vector3 . zero , 0.4f )
                                             .  OnComplete ( () => 
                                             {
                                                 Vector3 targetScale = Vector3 . one * ( isDestructionAnimationStarted ? 1.6f : 1f ) * spawnProgressbarDefaultScale ; 
                                                 spawnProgressbar . transform . DOKill ( ) ;
                                                 spawnProgressbar . transform . DOScale ( targetScale , timeout - 0.4f )  ;
                                             } ) ;

                // create item
                GameObject itemObject = Instantiate ( Settings . GetInstance ( ) . item ) ;
                itemObject . transform . parent = Settings . GetInstance ( ) . itemContainer . transform ; 
                itemObject . transform . position = transform . position ; 
                ChargeItem item = itemObject . GetComponent < ChargeItem > ( ) ; 
                item . SetValue ( node . value ) ; 
                node . SendItem ( item ) ;
            }
        }

    	// Destruction animations before deletion
    	if ( !isDesignatedGlobalCoordinator 
    	     && !isDestructionAnimationStarted
    	     && Time . time > startTime + lifetime + _levelStartController.levelStartTimeOffset - 15f )
    	{
    		isDestructionAnimationStarted = true ; 
            spawnProgressbar . DOColor ( Settings . GetInstance ( ) . uiColor , 1f ) ; 
    	}

    	// Delete node
    	if ( !isDesignatedGlobalCoordinator 
    		 && Time . time > startTime + lifetime + _levelStartController.levelStartTimeOffset )
    	{
    		node . DeleteNode ( false ) ; 
    	}
    }	
}

using UnityEngine ;
using UnityEngine.UI ;

public class RotateImage : MonoBehaviour
{
     private Image image ; 
     public float speed = 0.1f ; 
     // Use this for initialization
     void Start ( )
     {
         image = GetComponent < Image > ( ) ; 
     }
 
     // Update is called once per frame
     void Update ( )
     {
         // Rotates by speed degrees every frame, not per second, so the spin rate follows the
         // frame rate.
         image . transform . Rotate ( Vector3 . forward * speed ) ; 
     }
}

/*
 * Enlarges this object's box or circle collider by mobileSizeFactor when it starts.
 */
using UnityEngine;

public class PlatformDependentColliderSize : MonoBehaviour {
    public bool debugOnDesktop;
    public bool isBoxCollider = true;
    public float mobileSizeFactor = 1.5f; 
    
    void Start() {
        Apply();

        // With debugOnDesktop set the factor is applied a second time, so 1.5 becomes 2.25.
        if (debugOnDesktop) {
            Apply();
        }
    }

    void Apply() {
        if (isBoxCollider) {
            var bc = GetComponent<BoxCollider2D>();
            // A missing collider of the chosen kind is skipped without error.
            if (bc != null) {
                bc.size = bc.size * mobileSizeFactor;
            }
        }
        else {
            var cc = GetComponent<CircleCollider2D>();
            if (cc != null) {
                cc.radius = cc.radius * mobileSizeFactor;
            }
        }
    }
}

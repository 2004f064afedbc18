/*
 * Component whose only member is an empty LateUpdate, adding no per-frame behaviour.
 */
using UnityEngine;

public class MobileSpecificObject : MonoBehaviour {
    void LateUpdate() {
    }
}

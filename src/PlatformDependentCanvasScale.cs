/*
 * On start, switches the first CanvasScaler found to constant physical size scaling.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlatformDependentCanvasScale : MonoBehaviour {
    void Start() {
        var canvasScaler = FindObjectOfType<CanvasScaler>();
        canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPhysicalSize;
    }
}

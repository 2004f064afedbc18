/*
 * Reads a toggle's starting state by calling, through reflection, a parameterless method named in
 * the inspector on a chosen component; that method must return a bool. The toggle then crossfades
 * two graphics to show which side is on.
 */
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class PersistentToggle : MonoBehaviour {
    public Graphic graphicMain;
    public Graphic graphic;
    
    public MonoBehaviour getInitialStateObject;
    public string getInitialStateMethod;

    void Start() {
        var type = getInitialStateObject.GetType();
        var method = type.GetMethod(getInitialStateMethod);
        var initialState = (bool)method.Invoke(getInitialStateObject, new object[0]);
        OnToggle(initialState);
        GetComponent<Toggle>().isOn = initialState;
    }

    /// <summary>
    /// Each graphic fades over 0.2 s; true shows graphic and hides graphicMain.
    /// </summary>
    public virtual void OnToggle(bool setToRight) {
        graphic
            .DOFade(setToRight ? 1 : 0, 0.2f)
            .SetEase(Ease.OutExpo);
        graphicMain
            .DOFade(setToRight ? 0 : 1, 0.2f)
            .SetEase(Ease.OutExpo);
    }
}

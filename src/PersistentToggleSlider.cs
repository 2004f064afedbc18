/*
 * A sliding audio switch. Start reads the initial state through a reflected bool method, records
 * the knob's left position and default colours, and calls SetState. SetState moves the knob,
 * highlights the active side and forwards the state to GameConfigurationController.SetAudioOn.
 * OnToggle flips the state, and the hover handlers tint the knob.
 */
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PersistentToggleSlider : MonoBehaviour {
    public Graphic toggleGraphic;

    [Space] public Graphic _LeftGraphic;
    public Graphic _RightGrapic;

    public Color _ActiveColor;

    [Space] public Color _HoverColor;

    private bool _isOnLeft;

    private Vector3 _togglePositionLeft;
    private Vector3 _togglePositionRight;

    private Color _leftGraphicDefaultColor;
    private Color _rightGraphicDefaultColor;
    private Color _toggleGraphicDefaultColor;

    private GameConfigurationController _gameConfigurationController;
    
    [Space] public MonoBehaviour getInitialStateObject;
    public string getInitialStateMethod;

    public float toggleRange = 1;

    void Start() {
        var type = getInitialStateObject.GetType();
        var method = type.GetMethod(getInitialStateMethod);
        var initialState = (bool) method.Invoke(getInitialStateObject, new object[0]);

        _isOnLeft = initialState;

        _togglePositionLeft = toggleGraphic.transform.localPosition;
        // The right stop lies toggleRange local units right of where the knob starts, so the knob
        // must sit at its left stop in the scene.
        _togglePositionRight = toggleGraphic.transform.localPosition + Vector3.right * toggleRange;

        // Default colours are captured before the first SetState tweens them.
        _leftGraphicDefaultColor = _LeftGraphic.color;
        _rightGraphicDefaultColor = _RightGrapic.color;
        _toggleGraphicDefaultColor = toggleGraphic.color;

        _gameConfigurationController = FindObjectOfType<GameConfigurationController>();

        SetState(_isOnLeft);
    }

    public virtual void OnToggle() {
        _isOnLeft = !_isOnLeft;
        SetState(_isOnLeft);
    }

    public virtual void OnHoverIn() {
        toggleGraphic.DOColor(_HoverColor, 0.3f);
    }

    public virtual void OnHoverOut() {
        toggleGraphic.DOColor(_toggleGraphicDefaultColor, 0.3f);
    }

    private void SetState(bool isOnLeft) {
        toggleGraphic.transform
            .DOLocalMoveX(isOnLeft ? _togglePositionLeft.x : _togglePositionRight.x, 0.2f)
            .SetEase(Ease.OutExpo);

        _LeftGraphic.DOColor(isOnLeft ? _ActiveColor : _leftGraphicDefaultColor, 0.5f);
        _RightGrapic.DOColor(!isOnLeft ? _ActiveColor : _rightGraphicDefaultColor, 0.5f);

        // Left means audio on; this also runs from Start, so loading the switch applies the stored
        // state.
        _gameConfigurationController.SetAudioOn(isOnLeft);
    }
}

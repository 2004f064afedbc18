/*
 * Fades a UI Image to a hover color and back, over 0.2 seconds each, restoring the color it had at
 * Start.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ImageColorTween : MonoBehaviour
{
    public Image target;

    private Color colorDefault;
    public Color colorMouseOver = Color.gray;

    void Start()
    {
        colorDefault = target.color;
    }

    public virtual void OnHoverIn()
    {
        target.DOColor(colorMouseOver, 0.2f);
    }

    public virtual void OnHoverOut()
    {
        target.DOColor(colorDefault, 0.2f);
    }
}

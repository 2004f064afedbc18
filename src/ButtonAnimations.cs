/*
 * Gives its object a short horizontal scale punch, a 0.1 bump over 0.3 seconds.
 */
using DG.Tweening;
using UnityEngine;

public class ButtonAnimations : MonoBehaviour
{
    public virtual void PunchScale()
    {
        transform.DOPunchScale(Vector3.right * 0.1f, 0.3f, 5);
    }
}

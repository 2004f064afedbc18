/*
 * Eases Time.timeScale to 1, 2 or 4 over 0.4 seconds of unscaled time with a slight overshoot. The
 * X2 and X4 toggles fall back to normal speed when switched off.
 */
using DG.Tweening;
using UnityEngine;

public class GameSpeedController : MonoBehaviour {

	public virtual void SetSpeedNormal () {
		DOTween.To (()=> Time.timeScale, x=> Time.timeScale = x, 1, 0.4f).SetUpdate (true).SetEase (Ease.OutBack);
	}

	public virtual void SetSpeedX2 (bool value) {
		if (value)
			DOTween.To (()=> Time.timeScale, x=> Time.timeScale = x, 2, 0.4f).SetUpdate (true).SetEase (Ease.OutBack);
		else
			SetSpeedNormal ();
	}

	public virtual void SetSpeedX4 (bool value) {
		if (value)
			DOTween.To (()=> Time.timeScale, x=> Time.timeScale = x, 4, 0.4f).SetUpdate (true).SetEase (Ease.OutBack);
		else
			SetSpeedNormal ();
	}

}

/*
 * Leaves a game either by reloading the active scene (RestartLevel) or by loading scene 0
 * (GoToMainMenu), after the same teardown. Each marks the LevelController as over, completes all
 * tweens, and fades any visible game-over and pause menus. It then shrinks charge items and nodes,
 * deletes edges, and tints the camera to the line color, loading the scene once that tint
 * finishes. ShowScore saves the best score and counts both numbers up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverMenuController : MonoBehaviour {

	public Text currentScore;
	public Text bestScore;

	private bool isLeaving;

	/// <summary>
	/// isLeaving blocks repeat taps while the transition runs.
	/// </summary>
	public virtual void RestartLevel () {
		LevelController lc = FindObjectOfType<LevelController> ();
		if (isLeaving)
			return;

		isLeaving = true;

		lc.isGameOver = true;

		// Completing every tween first stops running animations from fighting the teardown tweens
		// started next.
		DOTween.KillAll (true);

		if (lc.gameOverMenu.gameObject.activeSelf)
			lc.gameOverMenu.DOFade (0, 0.5f).SetUpdate (true);

		PauseController pc = FindObjectOfType<PauseController> ();

		if (pc.pauseMenu.gameObject.activeSelf)
			pc.pauseMenu.DOFade (0, 0.5f).SetUpdate (true);

		ClearField ();
		// Unscaled update lets the transition run whatever Time.timeScale is; timeScale is reset
		// to 1 before the new scene loads.
		Camera.main.DOColor (Supernode.Settings.GetInstance ().lineColor, 1.0f).SetUpdate (true).SetEase (Ease.InExpo).OnComplete (() => {
			DOTween.KillAll (true);
			Time.timeScale = 1;
			SceneManager.LoadSceneAsync (SceneManager.GetActiveScene ().name);
		});

		AnalyticsGateway.Restart ("GameOver");
	}

	public virtual void GoToMainMenu (string fromScreen = "GameOver") {
		LevelController lc = FindObjectOfType<LevelController> ();
		if (isLeaving)
			return;

		isLeaving = true;

		lc.isGameOver = true;

		DOTween.KillAll (true);

		if (lc.gameOverMenu.gameObject.activeSelf)
			lc.gameOverMenu.DOFade (0, 0.5f).SetUpdate (true);

		PauseController pc = FindObjectOfType<PauseController> ();

		if (pc.pauseMenu.gameObject.activeSelf)
			pc.pauseMenu.DOFade (0, 0.5f).SetUpdate (true);

		ClearField ();

		Camera.main.DOColor (Supernode.Settings.GetInstance ().lineColor, 1.0f).SetUpdate (true).SetEase (Ease.InExpo).OnComplete (() => {
			DOTween.KillAll (true);
			Time.timeScale = 1;
			SceneManager.LoadScene (0);
		});

		AnalyticsGateway.VisitScreen ("Main menu", fromScreen);
	}

	private void ClearField () {
		var chargeItems = FindObjectsOfType<ChargeItem> ();
		foreach (var item in chargeItems) {
			item.TweenOutAndDestroy ();
		}

		var nodes = FindObjectsOfType <Node> ();
		foreach (Node node in nodes) {
			// Marking nodes deleted makes a repeated clear skip them; each shrink is staggered by
			// a random delay of up to 0.2 seconds.
			if (node == null || node.isDeleted)
				continue;
			node.isDeleted = true;
			node.transform.DOScale (Vector3.zero, 0.8f).SetEase (Ease.InBack).SetUpdate (true).SetDelay (Random.value * 0.2f);
		}

		var edges = FindObjectsOfType<Edge> ();
		foreach (Edge edge in edges) {
			if (edge == null)
				continue;

			edge.DeleteEdge ();
		}
	}

	internal void ShowScore (int score) {
		int oldBestScore = PlayerPrefs.GetInt ("BestScore", 0);
		int best = Mathf.Max (score, oldBestScore);

		PlayerPrefs.SetInt ("BestScore", best);

		int displayScore = 0;
		// A score of 42 counts up from 0 starting after one second and lasting 1.5 seconds; the
		// best score starts counting half a second later.
		DOTween.To (() => displayScore, x => displayScore = x, score, 1.5f).SetDelay (1.0f).SetUpdate (true).OnUpdate (() => {
			currentScore.text = displayScore.ToString ();
		});

		int displayBestScore = 0;
		DOTween.To (() => displayBestScore, x => displayBestScore = x, best, 1.0f).SetDelay (1.5f).SetUpdate (true).OnUpdate (() => {
			bestScore.text = displayBestScore.ToString ();
		});
	}
}

/*
 * Escape toggles pause. Pause stores the current time scale and listener volume, zeroes both and
 * shows the menu, and Unpause puts the stored values back. A zero time scale also stops
 * LineClickListener from removing links.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(LevelController))]
public class PauseController : MonoBehaviour {
    public CanvasGroup pauseMenu;

    private bool paused;

    private LevelController levelController;

    private float _timeScaleOnPause;
    private float audioVolume;

    void Start() {
        levelController = GetComponent<LevelController>();
    }

    void Update() {
        // Both branches test paused, so one key press makes exactly one transition.
        if (Input.GetKeyDown(KeyCode.Escape) && !paused) {
            Pause();
        }
        else if (paused && Input.GetKeyDown(KeyCode.Escape)) {
            Unpause();
        }
    }

    public virtual void Pause() {
        // Pausing is refused after game over, leaving the stored values untouched.
        if (levelController.isGameOver) {
            return;
        }
        paused = true;
        
        _timeScaleOnPause = Time.timeScale;
        
        Time.timeScale = 0;
        
        audioVolume = AudioListener.volume;
        AudioListener.volume = 0;
        

        pauseMenu.gameObject.SetActive(true);

        AnalyticsGateway.Pause();
    }

    public virtual void Unpause() {
        paused = false;
        Time.timeScale = _timeScaleOnPause;

        AudioListener.volume = audioVolume;     

        pauseMenu.gameObject.SetActive(false);

        AnalyticsGateway.Unpause();
    }

    public virtual void RestartLevelFromPauseMenu() {
        AnalyticsGateway.Restart("Pause");
        // Volume is restored before the restart because pausing zeroed it.
        AudioListener.volume = audioVolume;
        var gameOverMenuController = FindObjectOfType<GameOverMenuController>();
        gameOverMenuController.RestartLevel();
    }
}

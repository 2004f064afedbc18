/*
 * Drives the main menu. StartGame fades the menu out and loads the gameplay scene once the fade
 * ends. The instruction panels fade in and out on request, and the Cancel button closes them.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using Supernode;

public class MenuController : MonoBehaviour {
    public CanvasGroup menuCanvasGroup;
    
    public CanvasGroup[] instructionsPanels;
    public GameObject[] instructionsPanelPlatformMarkers;
    
    public Image colorsImage;

    public string gameplaySceneName = "Gameplay";

    public virtual void StartGame() {
        // The colours image fades in 0.3 s; the menu waits 0.35 s and then fades over 0.8 s, so
        // the scene loads about 1.15 s after the call.
        colorsImage.DOFade(0, 0.3f);
        menuCanvasGroup
            .DOFade(0, 0.8f)
            .OnComplete(() => {
                SceneManager.LoadScene(gameplaySceneName);
            })
            .SetDelay(0.35f);

        var audioController = FindObjectOfType<AudioController>();
        audioController.HandleStartGame();

        AnalyticsGateway.FirstInteraction("Start game");
    }

    public virtual void ShowInstructions() {
        // Panels and markers are parallel arrays matched by index, so the markers array must be at
        // least as long as the panels array, and a panel opens only when its marker object is
        // active.
        for (var ii = 0; ii < instructionsPanels.Length; ii++) {
            var marker = instructionsPanelPlatformMarkers[ii];
            var instructionsPanel = instructionsPanels[ii];
            if (marker.activeSelf) {
                instructionsPanel.gameObject.SetActive(true);
                instructionsPanel.alpha = 0;
                instructionsPanel.DOFade(1, 0.5f);
            }
        }

        AnalyticsGateway.FirstInteraction("Open options");
    }
    
    public virtual void HideInstructions() {
        foreach (var instructionsPanel in instructionsPanels) {
            instructionsPanel
                .DOFade(0, 0.3f)
                .OnComplete(() => {
                    // Panels are deactivated only after their fade ends, and Update checks that
                    // active flag to decide whether Cancel has anything to close.
                    instructionsPanel.gameObject.SetActive(false);
                });    
        }
    }

    void Update() {
        var isAnyInstructionPanelVisible = 
            instructionsPanels.Any(instructionsPanel => instructionsPanel.gameObject.activeSelf);
        
        if (Input.GetButtonDown("Cancel")) {
            if (isAnyInstructionPanelVisible) {
                // Handle Cancel.
                HideInstructions();
            }
        }
    }
}

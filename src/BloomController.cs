/*
 * Fades the post-processing bloom intensity out to zero and back to the value the profile had at
 * Start. The bloom settings are read into a field, changed, and assigned back to the profile on
 * each tween step. The intensity captured at Start is restored when the component is destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.PostProcessing;

public class BloomController : MonoBehaviour
{
    // ----------------------------------------------------------------------------------------------------------------
    // Variables

    private PostProcessingBehaviour postProcessing;
    
    private BloomModel.Settings settings;
    /// <summary>
    /// Intensity captured at Start; fade-in returns to it and OnDestroy restores it.
    /// </summary>
    private float defaultIntensity;

    // ----------------------------------------------------------------------------------------------------------------
    // Life-Cycle
    
    private void Start ()
    {
        postProcessing = FindObjectOfType<PostProcessingBehaviour>();

        settings = postProcessing.profile.bloom.settings;
        defaultIntensity = settings.bloom.intensity;
    }

    private void OnDestroy()
    {
        // Leaves the profile at its starting intensity even if destroyed mid-fade or while faded
        // out.
        SetBloomValue(defaultIntensity);
    }

    // ----------------------------------------------------------------------------------------------------------------
    // Public

    public virtual void BloomFadeIn(float durationSeconds = 1)
    {
        // The getter reads the live intensity, so a fade started mid-tween continues from the
        // current value.
        DOTween.To(() => { return settings.bloom.intensity; }, SetBloomValue, defaultIntensity, durationSeconds);
    }

    public virtual void BloomFadeOut(float durationSeconds = 1)
    {
        DOTween.To(() => { return settings.bloom.intensity; }, SetBloomValue, 0, durationSeconds);
    }

    // ----------------------------------------------------------------------------------------------------------------
    // Private

    private void SetBloomValue(float value)
    {
        settings.bloom.intensity = value;
        // The edited settings only reach the profile when assigned back here.
        postProcessing.profile.bloom.settings = settings;
    }
}

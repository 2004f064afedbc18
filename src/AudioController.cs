/*
 * Plays the game's music and sound effects from a single object that persists across scene loads.
 * Awake keeps the first instance and destroys any later duplicate. Start fades the menu music in,
 * and HandleStartGame cross-fades to gameplay music and starts a looping occasional melody. The
 * spawn and swallow effects pick random clips without repeating the previous one, and every
 * one-shot plays through soundSource.
 */
using DG.Tweening;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    // ----------------------------------------------------------------------------------------------------------------
    // Variables

    private static AudioController instance;

    public AudioSource menuMusicSource;
    public AudioSource gameplayMusicSource;
    public AudioSource occasionalMelody;
    /// <summary>
    /// Shared source for all one-shot effects, so they overlap rather than cut each other off.
    /// </summary>
    public AudioSource soundSource;

    [Space]
    public AudioClip[] spawnSounds;
    
    public AudioClip[] swallowSounds;
    
    [Space]
    public AudioClip newSinkSound;
    public AudioClip newSourceSound;
    public AudioClip newIntermediateNodeSound;
    public AudioClip attachEdgeSound;
    public AudioClip arriveToIntermediateNodeSound;
    public AudioClip sinkCompleteSound;
    public AudioClip alarmSound;
    public AudioClip nodeRemovalSound;
    public AudioClip linkRemovalSound;
    public AudioClip gameOverSound;

    /// <summary>
    /// -1 means nothing has played yet, so the first random pick is never rejected.
    /// </summary>
    private int lastSpawnSoundIndex = -1;
    private int lastSwallowSoundIndex = -1;

    // ----------------------------------------------------------------------------------------------------------------
    // Accessors

    public static AudioController GetInstance()
    {
        return instance;
    }

    // ----------------------------------------------------------------------------------------------------------------
    // Life-Cycle

    // Use this for initialization
    void Start()
    {
        menuMusicSource.Play();

        // From() makes this a fade from 0 up to the source's set volume over 5 seconds, starting
        // after 1 second.
        menuMusicSource
            .DOFade(0, 5)
            .From()
            .SetEase(Ease.InCubic)
            .SetDelay(1);
    }

    void Awake()
    {
        if (instance != null)
        {
            Debug.LogWarning("Destroying duplicate AudioController object - only one is allowed per scene!");
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // ----------------------------------------------------------------------------------------------------------------
    // Public
    
    public virtual void HandleStartGame()
    {
        menuMusicSource.DOFade(0, 3)
            .OnComplete(() => { menuMusicSource.Stop(); });

        gameplayMusicSource.Play();
        gameplayMusicSource.DOFade(0, 3).From();

        // Each loop waits, fades the melody up over 0.5 s, starts it at a random point in its
        // first 30 s, lets it run 20 s, then fades it out over 3 s.
        var occasionalMelodyTimer = DOTween.Sequence();

        // The random delay is rolled once here, so every loop waits the same 60–120 s; only the
        // start offset in the callback is rerolled each time.
        occasionalMelodyTimer.PrependInterval(Random.Range(60f, 120f));
        // The fade target is read now, before the volume is zeroed below, so the melody returns to
        // its inspector volume.
        occasionalMelodyTimer.Append(occasionalMelody.DOFade(occasionalMelody.volume, 0.5f));
        occasionalMelodyTimer.AppendCallback(() =>
        {
            occasionalMelody.Play();
            occasionalMelody.time = Random.Range(0f, 30f);
        });
        occasionalMelodyTimer.AppendInterval(20);
        occasionalMelodyTimer.Append(occasionalMelody.DOFade(0, 3));
        occasionalMelodyTimer.SetLoops(-1);
        occasionalMelodyTimer.Play();

        // Silences the melody until the first fade-up, after the target volume has been captured.
        occasionalMelody.volume = 0;
    }

    public virtual void PlaySpawnSound()
    {
        // Randomly select a spawn sound from the array so that sounds aren't repeated twice in a row
        bool validSoundSelected = false;

        int soundIdx = -1;

        // With fewer than two clips, any index is accepted at once; otherwise picks repeat until
        // one differs from the last.
        while (!validSoundSelected)
        {
            soundIdx = Random.Range(0, spawnSounds.Length);

            if (soundIdx != lastSpawnSoundIndex || spawnSounds.Length < 2)
            {
                validSoundSelected = true;
            }
        }

        lastSpawnSoundIndex = soundIdx;
        // Spawn sounds also get a random volume scale from 0.05 to 0.7.
        soundSource.PlayOneShot(spawnSounds[soundIdx], Random.Range(0.05f, 0.7f));
    }

    public virtual void PlaySwallowSound()
    {
        // Randomly select a swallow sound from the array so that sounds aren't repeated twice in a row
        bool validSoundSelected = false;

        int soundIdx = -1;

        while (!validSoundSelected)
        {
            soundIdx = Random.Range(0, swallowSounds.Length);

            if (soundIdx != lastSwallowSoundIndex || swallowSounds.Length < 2)
            {
                validSoundSelected = true;
            }
        }

        lastSwallowSoundIndex = soundIdx;
        soundSource.PlayOneShot(swallowSounds[soundIdx]);
    }

    public virtual void PlayOneShot(AudioClip clip)
    {
        // Unassigned clips are skipped without error.
        if (clip == null)
        {
            return;
        }

        soundSource.PlayOneShot(clip);
    }
}

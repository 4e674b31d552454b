/*
 * Plays a list of voice lines one after another, showing each line's translated text over its
 * audio clip and fading the subtitle panel in and out. ActivateSequence resets state and arms a
 * countdown; Update fires PlaySequence when that countdown ends, then watches the audio source to
 * step to the next line or finish. While a player reference is set, playback and display pause
 * whenever that player is paused, in a minigame, or not all players have spawned.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Subtitles : MonoBehaviour
{
    public List<VA_Sequence> currentSequences;
    GameSettings gameSettings;

    void Start()
    {
        gameSettings = GameSettings.Instance;
    }
    /// <summary>
    /// Stops any line in progress and hides the panel at once. The first line starts only after
    /// Update has counted down delayPlay seconds, so calling this again restarts the list from
    /// index 0.
    /// </summary>
    public void ActivateSequence(List<VA_Sequence> sequences, float delayPlay = 0.5f)
    {
        currentSequences = sequences;
        currentSequenceIndex = 0;
        audioSource.Stop();
        subtitlesGroup.alpha = 0;
        sequenceActive = false;
        playDelayed = true;
        delayToPlay = delayPlay;
    }
    public FPP_Player player;

    private int currentSequenceIndex;
    private bool sequenceActive;
    public RectTransform rect;
    public CanvasGroup subtitlesGroup;
    public TextMeshProUGUI subtitlesTxt;
    public AudioSource audioSource;
    public AudioSource extraSource;
    public RefreshLayoutUI refreshLayout;
    public AudioClip soundToPlayAtEnd;

    float delayBeforeShow;
    bool paused;
    bool playDelayed;
    float delayToPlay;
    float delayToNext;
    float subtitleAlpha = 1;

    /// <summary>
    /// Loads the line at currentSequenceIndex. Alpha and delayBeforeShow go back to zero so the new
    /// text fades in again after Update's 0.1 s hold, and the layout refresh runs after the text
    /// change so the panel fits the new string.
    /// </summary>
    public void PlaySequence()
    {
        audioSource.clip = currentSequences[currentSequenceIndex].voiceClip;
        subtitlesTxt.text = I2.Loc.LocalizationManager.GetTranslation(currentSequences[currentSequenceIndex].toSay);
        rect.anchoredPosition = new Vector2(0, currentSequences[currentSequenceIndex].rectPositionY);
        delayBeforeShow = 0;
        audioSource.Play();
        subtitlesGroup.alpha = 0;
        refreshLayout.RefreshImmediately();
        sequenceActive = true;
    }
    public void ForceKill()
    {
        audioSource.Stop();
        subtitlesGroup.alpha = 0;
        delayBeforeShow = 0;
        sequenceActive = false;
    }

    void Update()
    {
        if (playDelayed)
        {
            delayToPlay -= Time.deltaTime;
            if (delayToPlay <= 0)
            {
                playDelayed = false;
                PlaySequence();
            }
        }

        if (sequenceActive)
        {
            // The target opacity follows the subtitles setting every frame, so turning subtitles
            // off mid-line fades the panel out while the audio keeps playing.
            subtitleAlpha = (gameSettings.gameSettingsData.subtitles ? 1f : 0f);
            if (player != null)
            {
                if (player.pauseActive || player.minigameActive || !player.WM.allPlayersSpawned())
                {
                    subtitlesGroup.alpha = 0;
                    if (!paused)
                    {
                        audioSource.Pause();
                        paused = true;
                    }
                }
                else
                {
                    if (paused)
                    {
                        audioSource.UnPause();
                        paused = false;
                    }
                    delayBeforeShow += Time.deltaTime;
                    if (delayBeforeShow > 0.1f)
                    {
                        // Lerp with a factor of 7.5 × deltaTime: at 60 fps each frame closes about
                        // 12.5% of the gap to the target, so the fade eases out rather than ending
                        // at a fixed time.
                        subtitlesGroup.alpha = Mathf.Lerp(subtitlesGroup.alpha, subtitleAlpha, Time.deltaTime * 7.5f);
                    }
                }
            }
            else
            {
                subtitlesGroup.alpha = Mathf.Lerp(subtitlesGroup.alpha, subtitleAlpha, Time.deltaTime * 7.5f);
            }

            // A paused AudioSource reports isPlaying as false, so without this return a paused
            // line would be treated as finished and skipped.
            if (paused)
            { return; }

            if (!audioSource.isPlaying)
            {
                // The next line starts after a 1 s gap of silence. After the last line only 0.25 s
                // passes before the sequence ends and the optional end sound plays.
                if (currentSequenceIndex + 1 < currentSequences.Count)
                {
                    delayToNext += Time.deltaTime;
                    if (delayToNext > 1)
                    {
                        delayToNext = 0;
                        currentSequenceIndex++;
                        PlaySequence();
                        return;
                    }
                }
                else
                {
                    delayToNext += Time.deltaTime;
                    if (delayToNext > 0.25f)
                    {
                        delayToNext = 0;
                        sequenceActive = false;

                        if (soundToPlayAtEnd != null)
                        {
                            extraSource.PlayOneShot(soundToPlayAtEnd);
                        }
                    }
                }
            }
        }
        else
        {
            // MoveTowards at 1/0.2 = 5 per second takes the panel from fully visible to hidden in
            // 0.2 s.
            subtitlesGroup.alpha = Mathf.MoveTowards(subtitlesGroup.alpha, 0, Time.deltaTime * 1 / 0.2f);
        }
    }
}

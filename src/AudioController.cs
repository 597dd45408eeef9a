/*
 * Plays looping music, a looping shimmer and one-shot sound effects through three AudioSource
 * components on this object, chosen by their component order. The sfx setting gates every effect
 * and the start of the shimmer. The music setting starts or stops the music as soon as it changes.
 * Awake assigns clips and looping, so the object needs at least three AudioSources, although
 * RequireComponent ensures only one.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class AudioController : MonoBehaviour {

    //Clips
    public AudioClip clipSongMain;
    public AudioClip clipLoopShimmer;

    public AudioClip clipSfxButton;
    public AudioClip clipSfxMiss;
    public AudioClip clipSfxHit1;
    public AudioClip clipSfxHit2;
    public AudioClip clipSfxHit3;
    public AudioClip clipSfxHit4;
    public AudioClip clipSfxHit5;
    public AudioClip clipSfxHint;
    public AudioClip clipSfxClock;
    public AudioClip clipSfxWin;
    public AudioClip clipSfxLose;
    public AudioClip clipSfxPuff;
    public AudioClip clipSfxMedal;
    public AudioClip clipSfxCrown;

    //Audio Source
    private AudioSource sourceMusic;
    private AudioSource sourceSfx;
    private AudioSource sourceShimmer;

    //
    private bool dataSettingPlaySfx;
    private bool dataSettingPlayMusic;

    //
    void Awake () {

        // The first source plays music, the second effects and the third the shimmer. With fewer
        // than three sources the indexing throws.
        AudioSource[] sources = GetComponents<AudioSource>();
        sourceMusic = sources[0];
        sourceSfx = sources[1];
        sourceShimmer = sources[2];

        sourceMusic.clip = clipSongMain;
        sourceMusic.loop = true;

        sourceShimmer.clip = clipLoopShimmer;
        sourceShimmer.loop = true;
    }
	
    //
    public void SetSfx(bool value)
    {
        // Turning effects off here does not stop a shimmer loop that is already playing.
        dataSettingPlaySfx = value;
    }

    //
    public void SetMusic(bool value)
    {
        dataSettingPlayMusic = value;
        if (value)
        {
            sourceMusic.Play();
        }
        else
        {
            sourceMusic.Stop();
        }
    }

    public bool IsSfxEnabled()
    {
        return dataSettingPlaySfx;
    }

    public bool IsMusicEnabled()
    {
        return dataSettingPlayMusic;
    }

    //
    private void PlaySfx (AudioClip audio)
    {
        if (dataSettingPlaySfx)
        {
            sourceSfx.PlayOneShot(audio);
        }
        
    }

    //
    public void PlayButtonSfx()
    {
        PlaySfx(clipSfxButton);
    }

    //
    public void PlayButtonSfxInverse()
    {
        // This is the reverse of PlayButtonSfx: the click sounds only while effects are disabled.
        if (!dataSettingPlaySfx)
        {
            sourceSfx.PlayOneShot(clipSfxButton);
        }
    }

    //
    public void PlaySfxMiss()
    {
        PlaySfx(clipSfxMiss);
    }

    //
    public void PlaySfxHit(int id)
    {

        // Ids outside 1 to 5 match no case and leave clip null when it is passed on.
        AudioClip clip = null;

        switch (id)
        {
            case 1:
                clip = clipSfxHit1;
                break;
            case 2:
                clip = clipSfxHit2;
                break;
            case 3:
                clip = clipSfxHit3;
                break;
            case 4:
                clip = clipSfxHit4;
                break;
            case 5:
                clip = clipSfxHit5;
                break;
        }

        PlaySfx(clip);
    }

    //
    public void PlaySfxHint()
    {
        PlaySfx(clipSfxHint);
    }

    //
    public void PlaySfxClock()
    {
        PlaySfx(clipSfxClock);
    }

    //
    public void PlaySfxWin()
    {
        PlaySfx(clipSfxWin);
    }

    //
    public void PlaySfxLose()
    {
        PlaySfx(clipSfxLose);
    }

    //
    public void PlaySfxPuff()
    {
        PlaySfx(clipSfxPuff);
    }

    //
    public void PlaySfxMedal()
    {
        PlaySfx(clipSfxMedal);
    }

    //
    public void PlaySfxCrown()
    {
        PlaySfx(clipSfxCrown);
    }

    //
    public void PlayLoopShimmer()
    {
        // The shimmer starts only while effects are enabled, but StopLoopShimmer stops it
        // regardless of the setting.
        if (dataSettingPlaySfx)
        {
            sourceShimmer.Play();
        }
    }

    //
    public void StopLoopShimmer()
    {
        sourceShimmer.Stop();
    }
}

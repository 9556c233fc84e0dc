/*
 * Plays clips loaded from Resources under World.path_effect by creating a child GameObject with
 * its own AudioSource for each sound. Effects play once and destroy themselves after the clip's
 * length. One looping background track is kept in activeBGM and one voice in activeVoice.
 * Switching background tracks fades the current one out over 0.1 s before the new one starts. The
 * pause and stop fades call SetUpdate(true), so they run on unscaled time and still finish while
 * Time.timeScale is 0.
 */
using UnityEngine;
using GameObject = UnityEngine.GameObject;
using DG.Tweening;

public class SoundManager : Singleton<SoundManager>
{
    public AudioSource activeBGM;
    public AudioSource activeVoice;
    private void Awake()
    {
        activeBGM = null;
    }
    public void PlayEffect(string effect)
    {
        PlaySound(effect, World.deafult_volume);
    }
    public void PlayEffect(string effect, float volume)
    {
        PlaySound(effect, volume);
    }
    public void PlayBGM(string music)
    {
        PlayBGM(music, World.deafult_volume);
    }
    public void PlayBGM(string music, float volume)
    {
        if (activeBGM != null)
        {
            // Asking for the clip that is already playing does nothing, and its volume is left
            // unchanged.
            if (activeBGM.GetComponent<AudioSource>().clip.name != music)
            {
                // activeBGM keeps pointing at the old source until the fade completes; only then
                // is the new source created and assigned in PlaySound.
                DOTween.To(() => activeBGM.volume, x => activeBGM.volume = x, 0.0f, 0.1f).SetEase(Ease.Linear).OnComplete(() => {
                    activeBGM.Stop();
                    Destroy(activeBGM.gameObject);

                    PlaySound(music, volume, true);
                });
            }
        }
        else
        {
            PlaySound(music, volume, true);
        }
    }
    public void PlayVoice(string music, float volume)
    {
        // Unlike background music, the previous voice is cut off at once with no fade.
        if (activeVoice != null)
        {
            activeVoice.Stop();
            Destroy(activeVoice.gameObject);

            PlaySoundVoice(music, volume);
        }
        else
        {
            PlaySoundVoice(music, volume);
        }
    }
    public void PauseVoice()
    {
        if (activeVoice != null)
        {
            DOTween.To(() => activeVoice.volume, x => activeVoice.volume = x, 0.0f, 0.1f).SetEase(Ease.Linear).SetUpdate(true);
            activeVoice.Pause();
        }
    }
    public void ResumeVoice()
    {
        if (activeVoice != null)
        {
            activeVoice.Play();
            // The volume ramps to a fixed 0.5, not back to the volume the source was started with.
            DOTween.To(() => activeVoice.volume, x => activeVoice.volume = x, 0.5f, 0.1f).SetEase(Ease.Linear);
        }
    }
    public void StopVoice()
    {
        if (activeVoice != null)
        {
            DOTween.To(() => activeVoice.volume, x => activeVoice.volume = x, 0.0f, 0.1f).SetEase(Ease.Linear).OnComplete(() => {
                activeVoice.Stop();
                Destroy(activeVoice.gameObject);
                // The reference is cleared only after the fade, so calls made during those 0.1 s
                // still see the old source.
                activeVoice = null;
            }).SetUpdate(true);
        }
    }
    public void PauseBGM()
    {
        if (activeBGM != null)
        {
            DOTween.To(() => activeBGM.volume, x => activeBGM.volume = x, 0.0f, 0.1f).SetEase(Ease.Linear).SetUpdate(true);
            activeBGM.Pause();
        }
    }
    public void ResumeBGM()
    {
        if (activeBGM != null)
        {
            activeBGM.Play();
            DOTween.To(() => activeBGM.volume, x => activeBGM.volume = x, 0.5f, 0.1f).SetEase(Ease.Linear);
        }
    }
    public void StopBGM()
    {
        if (activeBGM != null)
        {
            DOTween.To(() => activeBGM.volume, x => activeBGM.volume = x, 0.0f, 0.1f).SetEase(Ease.Linear).OnComplete(() => {
                activeBGM.Stop();
                Destroy(activeBGM.gameObject);
                activeBGM = null;
            }).SetUpdate(true);
        }
    }
    private void PlaySound(string soundName, float volume)
    {
        PlaySound(soundName, volume, false);
    }
    private void PlaySound(string soundName, float volume, bool isBGM)
    {
        // Music and effects both load from the same prefix; for example, "sound_bgm_title_default"
        // becomes "Sounds/sound_bgm_title_default".
        AudioClip clip = Resources.Load(World.path_effect + soundName) as AudioClip;
        GameObject go = new GameObject("(Audio) " + clip.name);
        go.transform.parent = transform;

        AudioSource source = go.AddComponent<AudioSource>();
        SetSource(ref source, clip, volume);

        // Only background music loops, and it stays alive until it is replaced or stopped.
        source.loop = isBGM;
        source.Play();

        if (isBGM)
        {
            activeBGM = source;
        }
        else
        {
            // Effects destroy themselves once the clip length in seconds has passed.
            Destroy(go, clip.length);
        }
    }
    private void PlaySoundVoice(string soundName, float volume)
    {
        AudioClip clip = Resources.Load(World.path_effect + soundName) as AudioClip;
        GameObject go = new GameObject("(Voice) " + clip.name);
        go.transform.parent = transform;

        AudioSource source = go.AddComponent<AudioSource>();
        SetSource(ref source, clip, volume);

        source.loop = false;
        source.Play();

        // The voice object also destroys itself after the clip ends; Unity's overloaded null check
        // then reports activeVoice as null.
        activeVoice = source;

        Destroy(go, clip.length);
    }
    private void SetSource(ref AudioSource source, AudioClip clip, float volume)
    {
        source.clip = clip;
        source.volume = volume;
    }

}

/*
 * Plays one-shot and looping sounds by id, collision sounds by physics material, and music by clip
 * name, using AudioSources found on the camera's listener object. SetCamera must run first: it
 * splits those sources into a music pool (looping sources) and a sound pool, and with empty pools
 * nothing plays. Sounds started by PlaySound are tracked per id in mPlayedSounds, which Update
 * prunes once none of an id's sources is playing. IsPlaying and the unique option rely on that
 * table.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundSystem : MonoBehaviour
{
    /// <summary>
    /// Maps a physics material, matched by name, to its collision clip.
    /// </summary>
    [System.Serializable]
    public class CollideSound
    {
        public AudioClip mClip;
        public PhysicMaterial mMaterial;
    }

    [System.Serializable]
    public class GameSound
    {
        public string mId;
        public AudioClip mClip;
    }

    public GameSound[] mSounds;
    public AudioClip[] mMusic;
    public List<CollideSound> mCollideSounds;

    private AudioListener mListener;
    private List<AudioSource> mSoundSources;
    private List<AudioSource> mMusicSources;

    /// <summary>
    /// Maps each id started by PlaySound to the sources it was started on; an id stays while any of
    /// its sources is playing.
    /// </summary>
    private Dictionary<string, List<AudioSource>> mPlayedSounds;

    /// <summary>
    /// Set by Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    private static SoundSystem sInstance = null;
    public static SoundSystem Instance
    {
        get { return sInstance; }
        set { sInstance = value; }
    }

    public void Awake()
    {
        Instance = this;
        mPlayedSounds = new Dictionary<string, List<AudioSource>>();

        mSoundSources = new List<AudioSource>();
        mMusicSources = new List<AudioSource>();
    }

    public void Update()
    {
        // For each id, sources are scanned until one is playing, and stopped sources met before it
        // have their clip cleared. For example, [stopped, playing] clears the first clip and keeps
        // the id, while [stopped, stopped] clears both and drops the id.
        if (mPlayedSounds.Count > 0)
        {
            // Keys are removed after the loop, because a Dictionary cannot be changed while it is
            // enumerated.
            List<string> keysToRemove = new List<string>();

            bool clipIsPlaying = false;
            foreach ( KeyValuePair<string, List<AudioSource>> pair in mPlayedSounds )
            {
                clipIsPlaying = false;
                foreach (AudioSource source in pair.Value)
                {
                    if (source.isPlaying)
                    {
                        clipIsPlaying = true;
                        break;
                    }
                    else
                    {
                        source.clip = null;
                    }
                }

                if (!clipIsPlaying)
                {
                    keysToRemove.Add(pair.Key);
                }
            }

            foreach (string key in keysToRemove)
            {
                mPlayedSounds.Remove(key);
            }
        }
    }

    public void SetCamera(GameObject _cameraObject)
    {
        if (_cameraObject == null)
        {
            Debug.LogError("Try to set null camera");
            return;
        }

        mListener = _cameraObject.GetComponentInChildren<AudioListener>();

        // Only the sources on the listener's own object are used, and they are appended without
        // clearing the pools.
        AudioSource[] sources = mListener.GetComponents<AudioSource>();

        foreach (AudioSource source in sources)
        {
            // Each source's loop flag, as set on the object, decides its pool.
            if (source.loop)
            {
                mMusicSources.Add(source);
            }
            else
            {
                mSoundSources.Add(source);
            }
        }
    }

    /// <summary>
    /// Collision sounds are not recorded in mPlayedSounds, so StopSound and IsPlaying do not see
    /// them.
    /// </summary>
    public void PlayCollideSound(Collider _objCollider)
    {
        if (!OptionsManager.Instance.mSoundOn)
            return;

        if (_objCollider == null)
        {
            return;
        }

        if (_objCollider.material == null)
        {
            return;
        }

        // When every sound source is busy, the sound is dropped.
        AudioSource source = GetFreeAudioSource(false);
        if (source == null)
        {
            return;
        }

        AudioClip clip = GetSoundByMaterial(_objCollider.material);
        if (clip == null)
        {
            return;
        }

        source.clip = clip;
        source.Play();
    }

    /// <summary>
    /// Defaults to unique and not looping.
    /// </summary>
    public void PlaySound(string _sound)
    {
        PlaySound(_sound, true, false);
    }

    public void PlaySound(string _sound, bool _unique)
    { 
        PlaySound(_sound, _unique, false);
    }

    public void PlaySound(string _sound, bool _unique, bool _loop)
    {
        if (!OptionsManager.Instance.mSoundOn)
            return;

        if (string.IsNullOrEmpty(_sound))
        {
            return;
        }

        AudioSource source = GetFreeAudioSource(false);
        if (source == null)
        {
            return;
        }

        AudioClip clip = GetSoundByName(_sound);
        if (clip == null)
        {
            Debug.LogWarning("Can't find clip with id : " + _sound);
            return;
        }

        // A free source is required even when a unique sound is already playing and nothing new
        // starts. Only a source that starts the sound is recorded under the id.
        if (!_unique || ( _unique && !IsPlaying(_sound) ))
        {
            source.clip = clip;
            source.loop = _loop;
            source.Play();

            if (!mPlayedSounds.ContainsKey(_sound))
            {
                mPlayedSounds.Add(_sound, new List<AudioSource>());
            }

            // A non-unique id can gather several sources, and StopSound stops them all.
            mPlayedSounds[_sound].Add(source);
        }
    }

    public void StopSound(string _sound)
    {
        if (string.IsNullOrEmpty(_sound))
        {
            return;
        }

        List<AudioSource> sources;
        if (!mPlayedSounds.TryGetValue(_sound, out sources))
        {
            return;
        }

        foreach (AudioSource source in sources)
        {
            source.Stop();
            // Clearing loop keeps a later collision sound placed on this source from looping,
            // since PlayCollideSound does not set the flag.
            source.loop = false;
        }

        mPlayedSounds.Remove(_sound);
    }

    public void PlayMusic(string _music)
    {
        if (string.IsNullOrEmpty(_music))
        {
            return;
        }

        // For music this is always the first source in the music pool, whether it is playing or
        // not.
        AudioSource source = GetFreeAudioSource(true);
        if (source == null)
        {
            return;
        }

        AudioClip clip = GetMusicByName(_music);
        if (clip == null)
        {
            Debug.LogWarning("Can't find clip with id : " + _music);
            return;
        }

        // The clip is assigned only when it differs, so a repeated call with the same clip leaves
        // the source as it is.
        if (source.clip != clip)
        {
            source.clip = clip;
            source.loop = true;
        }

        // With music off the clip is still loaded, so a later PlayAllMusic starts it.
        if (OptionsManager.Instance.mMusicOn)
        {
            if (!source.isPlaying)
            {
                source.Play();
            }
        }
    }

    public void StopMusic(string _music)
    {
        if (string.IsNullOrEmpty(_music))
        {
            return;
        }

        foreach (AudioSource source in mMusicSources)
        {
            // Matches by the clip's asset name, the same name GetMusicByName uses.
            if (source.isPlaying && source.clip.name == _music)
            {
                source.Stop();
            }
        }
    }

    public void PauseMusic(string _music)
    {
        if (string.IsNullOrEmpty(_music))
        {
            return;
        }

        foreach (AudioSource source in mMusicSources)
        {
            // Pauses matching sources whether or not they are playing.
            if (source.clip.name == _music)
            {
                source.Pause();
            }
        }
    }

    public void StopAllMusic()
    {
        foreach (AudioSource source in mMusicSources)
        {
            if (source.isPlaying)
            {
                source.Stop();
            }
        }
    }

    /// <summary>
    /// Starts every idle music source, including ones paused by PauseMusic.
    /// </summary>
    public void PlayAllMusic()
    {
        foreach (AudioSource source in mMusicSources)
        {
            if (!source.isPlaying)
            {
                source.Play();
            }
        }
    }

    public bool IsPlaying(string _clip)
    {
        // Reflects the table as of the last Update, so a sound that just ended still counts until
        // the next frame prunes it.
        return mPlayedSounds.ContainsKey(_clip);
    }

    private AudioClip GetSoundByName(string _clip)
    {
        foreach (GameSound sound in mSounds)
        {
            if (sound.mId == _clip)
            {
                return sound.mClip;
            }
        }
        return null;
    }

    private AudioClip GetSoundByMaterial( PhysicMaterial _mat )
    {
        foreach (CollideSound sound in mCollideSounds)
        {
            // Substring match, because reading a collider's material at runtime gives an instance
            // named like "Wood (Instance)". The first entry whose name is contained wins.
            if (_mat.name.Contains(sound.mMaterial.name))
            {
                return sound.mClip;
            }
        }
        return null;
    }

    private AudioSource GetFreeAudioSource( bool _forMusic )
    {
        // Get sources by type
        List<AudioSource> sources = _forMusic ? mMusicSources : mSoundSources;

        // Search free sourse
        foreach (AudioSource source in sources)
        {
            // Music takes the first source regardless of its state; sounds take the first source
            // that is not playing.
            if ( _forMusic || ( !_forMusic && !source.isPlaying ))
            {
                return source;
            }
        }

        return null;
    }

    private AudioClip GetMusicByName( string _clip )
    {
        foreach (AudioClip sound in mMusic)
        {
            if (sound.name == _clip)
            {
                return sound;
            }
        }
        return null;
    }
}

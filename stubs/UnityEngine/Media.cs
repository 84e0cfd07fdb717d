// Stand-in for Unity's legacy Animation component, audio and particle emitters. A clip has a
// name and a length and nothing else (a prefab's clip may also give the uniform scale its last
// key leaves the object at, set when the clip reaches its length): playing it only moves its time
// on (with Time.timeScale), a Once clip stops at its length, ClampForever holds, Loop goes on. An
// AudioSource plays for its clip's length (a looping one until stopped); each start, and each stop
// asked of a playing source, is logged. Left out: other curves and what they animate, blending
// weights, waiting in a queue (PlayQueued plays at once), sound output, 3D sound, particle
// simulation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum QueueMode { PlayNow }
    public enum AnimationBlendMode { Blend, Additive }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode;
        internal float? mEndScale;
    }

    public class AnimationState
    {
        internal bool mPlaying;

        public string name;
        public AnimationClip clip;
        public float time;
        public int layer;
        public AnimationBlendMode blendMode;
        public WrapMode wrapMode;

        public float length
        {
            get { return clip.length; }
        }
    }

    public class Animation : Behaviour
    {
        List<AnimationState> mStates = new List<AnimationState>();

        public AnimationClip clip;
        public WrapMode wrapMode;

        public AnimationState this[string _name]
        {
            get { return mStates.FirstOrDefault(_s => _s.name == _name); }
        }

        public bool isPlaying
        {
            get { return mStates.Any(_s => _s.mPlaying); }
        }

        public void AddClip(AnimationClip _clip, string _name)
        {
            mStates.RemoveAll(_s => _s.name == _name);
            mStates.Add(new AnimationState { name = _name, clip = _clip, wrapMode = _clip.wrapMode });
            if (clip == null)
                clip = _clip;
        }

        public AnimationClip GetClip(string _name)
        {
            AnimationState s = this[_name];
            return s == null ? null : s.clip;
        }

        public bool IsPlaying(string _name)
        {
            AnimationState s = this[_name];
            return s != null && s.mPlaying;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        /// <summary>Starts the clip from its beginning and stops the others on its layer.</summary>
        public bool Play(string _name)
        {
            AnimationState s = this[_name];
            if (s == null)
                return false;
            foreach (AnimationState other in mStates.Where(_o => _o.layer == s.layer))
                other.mPlaying = false;
            s.time = 0f;
            s.mPlaying = true;
            return true;
        }

        public void CrossFade(string _name, float _fadeLength)
        {
            Play(_name);
        }

        public void PlayQueued(string _name, QueueMode _mode)
        {
            AnimationState s = this[_name];
            if (s == null)
                return;
            s.time = 0f;
            s.mPlaying = true;
        }

        public void Stop()
        {
            foreach (AnimationState s in mStates)
            {
                s.mPlaying = false;
                s.time = 0f;
            }
        }

        internal void Advance(float _dt)
        {
            foreach (AnimationState s in mStates.Where(_s => _s.mPlaying).ToArray())
            {
                s.time += _dt;
                if (s.time >= s.length && s.clip.mEndScale.HasValue)
                    transform.localScale = Vector3.one * s.clip.mEndScale.Value;
                WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (s.time >= s.length && (mode == WrapMode.Default || mode == WrapMode.Once))
                {
                    s.mPlaying = false;
                    s.time = 0f;
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string _name, int _lengthSamples, int _channels, int _frequency, bool _3D, bool _stream)
        {
            return new AudioClip { name = _name, length = (float)_lengthSamples / _frequency };
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        bool mPlaying;
        bool mPaused;

        public AudioClip clip;
        public bool loop;
        public float time;

        public bool isPlaying
        {
            get { return mPlaying && !mPaused; }
        }

        public void Play()
        {
            if (clip == null)
                return;
            if (!mPaused)
                time = 0f;
            mPlaying = true;
            mPaused = false;
            Debug.Log("Audio: " + clip.name + (loop ? " plays, looping" : " plays"));
        }

        public void Stop()
        {
            if (mPlaying && clip != null)
                Debug.Log("Audio: " + clip.name + " stops");
            mPlaying = false;
            mPaused = false;
            time = 0f;
        }

        public void Pause()
        {
            mPaused = mPlaying;
        }

        internal void Advance(float _dt)
        {
            if (!isPlaying)
                return;
            time += _dt;
            if (!loop && time >= clip.length)
            {
                mPlaying = false;
                time = 0f;
            }
        }
    }

    public struct Particle
    {
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
        public Particle[] particles = new Particle[0];

        public void ClearParticles()
        {
            particles = new Particle[0];
        }
    }
}

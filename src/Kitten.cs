/*
 * Drives a kitten that waits for the Ravel object and plays sleep effects until the Ravel is
 * caught or lost. Start finds the AnimationManager among its children and the scene's Ravel,
 * points BodyRotate at the Ravel and starts the idle animation. While the kitten waits, Update
 * cycles randomly chosen custom sleep particle effects between random pauses. OnTriggerEnter on
 * the Ravel layer, or RavelLost, hides the effects and plays a reaction, and once that animation
 * stops Update reports the outcome through mOnRavel exactly once. Reset returns the kitten to the
 * waiting state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Kitten : MonoBehaviour
{
    /// <summary>
    /// A particle emitter paired with how long, in seconds, it emits when picked.
    /// </summary>
    [System.Serializable]
    public class SleepEffects
    {
        public ParticleEmitter mParticles;
        public float mLength;
    }
    public GameObject mSleepEffect = null;
    ParticleEmitter mSleepParticles = null;
    public float mMinTime;
    public float mMaxTime;
    public List<SleepEffects> mSleepCustomEffects = new List<SleepEffects>();
    public bool mOffOnCustomPlay = false;
    public delegate void OnRavel(bool _catched);
    public OnRavel mOnRavel;
    public System.Action mOnRavelCatched;
    AnimationManager mAnimationManager = null;
    bool mRavelCatched = false;
    bool mRavelLosted = false;
    bool mRavelDone = false;
    Ravel mRavel = null;
    BodyRotate mBodyRotate = null;
    /// <summary>
    /// Time at which the current pause or custom emission ends.
    /// </summary>
    float mNextSwitch = 0.0f;
    /// <summary>
    /// mCustomPlay marks that a custom effect was started and its particles may still be alive;
    /// mCustomIsOn marks that it is still emitting.
    /// </summary>
    bool mCustomPlay = false;
    int mCustomIndex = 0;
    bool mCustomIsOn = false;

    public void Start()
    {
        mAnimationManager = GetComponentInChildren<AnimationManager>();
        if (mAnimationManager == null)
        {
            Debug.LogError("Can't find AnimationManager for Kitten");
            return;
        }

        // Takes the first Ravel found in the scene, and the kitten tracks that one object.
        mRavel = FindObjectOfType(typeof(Ravel)) as Ravel;
        if (mRavel == null)
        {
            Debug.LogError("Can't find Ravel Object on Level!");
            return;
        }

        mBodyRotate = GetComponent<BodyRotate>();
        if (mBodyRotate != null)
        {
            mBodyRotate.SetTargetObject(mRavel.gameObject);
        }

        mAnimationManager.Init();
        mAnimationManager.mOnChangeAnimation += OnChangeAnimation;
        mAnimationManager.PlayAnimation(AnimationManager.State.IDLE);

        if (mSleepEffect != null)
        {
            mSleepParticles = mSleepEffect.GetComponent<ParticleEmitter>();
        }

        // With mMinTime 2 and mMaxTime 5, the first custom effect starts 2 to 5 seconds after
        // Start.
        mNextSwitch = Time.time + Random.Range(mMinTime, mMaxTime);
    }

    public void Update()
    {
        if (mRavelDone)
        {
            return;
        }

        if (mRavelCatched || mRavelLosted)
        {
            // The outcome is reported only after the reaction animation finishes, and mRavelDone
            // then stops any further reporting or effect cycling.
            if (!mAnimationManager.IsPlaying())
            {
                mRavelDone = true;
                if (mOnRavel != null)
                {
                    mOnRavel(mRavelCatched);
                }
            }
        }
        else
        {
            // Custom effects need the base sleep emitter and at least one entry; both phases wait
            // for mNextSwitch to pass.
            if (mSleepParticles != null && mSleepCustomEffects.Count > 0 && mNextSwitch < Time.time)
            {
                if (!mCustomPlay)
                {
                    // Phase one picks an effect and lets it emit for its mLength, optionally
                    // muting the base emitter.
                    mCustomIndex = Random.Range(0, mSleepCustomEffects.Count);
                    mNextSwitch = Time.time + mSleepCustomEffects[mCustomIndex].mLength;
                    mCustomPlay = true;
                    mSleepCustomEffects[mCustomIndex].mParticles.emit = true;
                    if (mOffOnCustomPlay)
                    {
                        mSleepParticles.emit = false;
                    }
                    mCustomIsOn = true;
                }
                else 
                {
                    // Phase two, from mNextSwitch on, stops emission once and then checks every
                    // frame until the last particle has died, before restoring the base emitter
                    // and scheduling the next pause. For example, an mLength of 1.5 gives 1.5 s of
                    // emission plus however long its particles live.
                    if (mCustomIsOn)
                    {
                        mSleepCustomEffects[mCustomIndex].mParticles.emit = false;
                        mCustomIsOn = false;
                    }
                    if (mSleepCustomEffects[mCustomIndex].mParticles.particles.Length == 0)
                    {
                        if (mOffOnCustomPlay)
                        {
                            mSleepParticles.emit = true;
                        }
                        mNextSwitch = Time.time + Random.Range(mMinTime, mMaxTime);
                        mCustomPlay = false;
                    }
                }
            }
        }
    }

    public void Reset()
    {
        mRavelDone = false;
        mRavelCatched = false;
        mRavelLosted = false;

        mAnimationManager.PlayAnimation(AnimationManager.State.IDLE);

        if (mSleepEffect != null)
        {
            // Reactivates what a catch or loss hid, and clears leftover particles from each custom
            // effect.
            mSleepEffect.active = true;
            foreach(SleepEffects effect in mSleepCustomEffects)
            {
                effect.mParticles.gameObject.active = true;
                effect.mParticles.ClearParticles();
            }
        }

        if (mBodyRotate != null)
        {
            mBodyRotate.SetTargetObject(mRavel.gameObject);
        }
    }

    public void OnTriggerEnter(Collider _collider)
    {
        // Only the first Ravel contact counts; the layer is looked up by name on each contact.
        if (mRavelCatched)
        {
            return;
        }

        if (_collider.gameObject.layer == LayerMask.NameToLayer("Ravel"))
        {
            Ravel ravel = _collider.gameObject.GetComponent<Ravel>();
            if (ravel != null)
            {
                if (mOnRavelCatched != null)
                {
                    mOnRavelCatched();
                }

                mRavelCatched = true;

                mAnimationManager.PlayAnimation(AnimationManager.State.ON_TRIGGER_ENTER);

                if (mSleepEffect != null)
                {
                    mSleepEffect.active = false;
                    foreach (SleepEffects effect in mSleepCustomEffects)
                    {
                        effect.mParticles.gameObject.active = false;
                    }
                }

                if (mBodyRotate != null)
                {
                    // After the catch, the body turns toward the main camera instead of the Ravel.
                    mBodyRotate.SetTargetObject(Camera.main.gameObject);
                }

                // The caught Ravel is reset first and then marked caught.
                ravel.Reset();
                ravel.SetCatched();

                if (SoundSystem.Instance != null)
                {
                    SoundSystem.Instance.PlaySound("KittenRavelGet");
                }
            }
        }
    }

    public void RavelLost()
    {
        // Repeated loss reports are ignored.
        if (mRavelLosted)
        {
            return;
        }

        mRavelLosted = true;

        mAnimationManager.PlayAnimation(AnimationManager.State.ON_TRIGGER_EXIT);

        if (mSleepEffect != null)
        {
            mSleepEffect.active = false;
            foreach (SleepEffects effect in mSleepCustomEffects)
            {
                effect.mParticles.gameObject.active = false;
            }
        }

        if (SoundSystem.Instance != null)
        {
            SoundSystem.Instance.PlaySound("KittenRavelLost");
        }
    }

    void OnChangeAnimation(bool _headRotate)
    {
        if (mBodyRotate != null)
        {
            // Body rotation is locked whenever the new animation does not allow head rotation.
            mBodyRotate.LockRotation(!_headRotate);
        }
    }
}

/*
 * Drives a legacy Unity Animation component from a list of weighted clip entries grouped by state.
 * Init must run before any PlayAnimation call: it builds the state-to-clips map that every pick
 * reads, and it sets each clip's layer, blend mode and wrap mode. PlayAnimation picks a clip for a
 * state by weighted random choice and crossfades to it. While the state is IDLE, Update starts a
 * fresh idle clip whenever the current one stops, overlays additive blend clips after a delay, and
 * after a touch hits the collider it plays a click clip instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AnimationManager : MonoBehaviour
{
    public List<AnimationData> mAnimationDatas;
    
    private Animation mAnimation;
    /// <summary>
    /// Filled by InitAnimations; entries flagged mPlayOnClick are stored under FOR_CLICK instead of
    /// their own state.
    /// </summary>
    private Dictionary<State, List<AnimationData>> mAnimationDatasMap;
    private State               mCurState;
    private AnimationData       mCurAnimationData;
    private AnimationData       mCurBlendAnimationData;
    /// <summary>
    /// Last ids picked from each pool, so an mDontPlayTwice entry is skipped on the next pick from
    /// the same pool; IDLE and the trigger states share mLastAnimationId.
    /// </summary>
    private string              mLastBlendAnimationId;
    private string              mLastClickAnimationId;
    private string              mLastAnimationId;
    /// <summary>
    /// Time.time when the last blend clip stopped; TouchDown sets it to zero so the delay counts as
    /// elapsed unless a blend clip is still playing.
    /// </summary>
    private float               mBlendAnimDoneTime;
    
    public Collider             mTouchCollider;
    public AchievementManager.CatPosition mCatLocation;
    /// <summary>
    /// Set by a touch hit; the next free blend slot then plays a FOR_CLICK clip instead of a
    /// FOR_BLEND one.
    /// </summary>
    private bool                mClickAnimation;

    public delegate void OnChangeAnimation(bool _headRotate);
    /// <summary>
    /// Called by PlayAnimation with the new clip's mWithHeadRotation flag, before the crossfade
    /// starts.
    /// </summary>
    public OnChangeAnimation mOnChangeAnimation;
    
    #region Public Methods
    /// <summary>
    /// If no Animation component is found among the children, it logs and returns with the map left
    /// unbuilt.
    /// </summary>
    public void Init()
    {
        mAnimation = GetComponentInChildren<Animation>();
        if (mAnimation == null)
        {
            Debug.LogError("No Animation component for object : " + this.name);
            return;
        }
        mAnimationDatasMap = new Dictionary<State, List<AnimationData>>();
        InitAnimations();
    }

    public void Update()
    {
        // Taps are ignored while Time.timeScale is 0.5 or less, so a paused or heavily slowed game
        // does not react.
        if( Time.timeScale > 0.5f && mTouchCollider != null)
        {
            CheckTouch();
        }
        if (mCurState == State.NONE)
            return;

        // Only IDLE repeats: when its clip stops, a new IDLE clip is picked, while trigger clips
        // are left to clamp.
        if (mCurAnimationData != null && mCurState == State.IDLE)
        {
            if (!mAnimation.IsPlaying(mCurAnimationData.mId))
            {
                PlayAnimation(mCurState);
            }

            if (mCurAnimationData.mWithBlendAnimations)
            {
                if (mCurBlendAnimationData == null)
                {
                    // A new overlay starts only after mBlendDelay seconds with no blend clip
                    // playing. For example, a delay of 3 with the last blend ending at time 10
                    // allows the next one after time 13.
                    if (Time.time - mBlendAnimDoneTime > mCurAnimationData.mBlendDelay)
                    {
                        if (!mClickAnimation)
                        {
                            mCurBlendAnimationData = GenerateAnimation(State.FOR_BLEND);
                            if (mCurBlendAnimationData != null)
                            {
                                mAnimation.CrossFade(mCurBlendAnimationData.mId, mCurBlendAnimationData.mCrossfadeLenght);
                            }
                        }
                        else
                        {
                            // The click clip becomes the main clip through PlayAnimation, so when
                            // it stops the IDLE check above picks a fresh idle clip. The flag is
                            // cleared even if the click pool yields nothing.
                            mCurBlendAnimationData = GenerateAnimation(State.FOR_CLICK);
                            mClickAnimation = false;
                            PlayAnimation(mCurBlendAnimationData);
                        }
                    }
                }
                else
                {
                    // Frees the slot once the blend clip stops and stamps the time that the delay
                    // is measured from.
                    mCurBlendAnimationData = (mAnimation.IsPlaying(mCurBlendAnimationData.mId) ? mCurBlendAnimationData : null);
                    if (mCurBlendAnimationData == null)
                    {
                        mBlendAnimDoneTime = Time.time;
                    }
                }
            }
        }
    }
        
    private void CheckTouch()
    {
		foreach (Touch t in Input.touches)
		{
	        if (t.phase == TouchPhase.Began)
	        {
                TouchDown(t.position);
            }
        }
    }
	

    private void TouchDown(Vector3 _position)
    {
        if (mTouchCollider == null || Camera.main == null)
        {
            return;
        }
		
        Ray ray = Camera.main.ScreenPointToRay(_position);		    
        RaycastHit hit;

        // Only the assigned collider is tested, up to 1000 units along the camera ray. A hit
        // passes mCatLocation to AchievementManager and queues a click clip.
        if ( mTouchCollider.Raycast(ray, out hit, 1000f ) )
        {
            AchievementManager.Instance.PushTheCat(mCatLocation);
            mBlendAnimDoneTime = 0f;
            mClickAnimation = true;
        }
    }
	
    public void PlayAnimation(State _state)
    {
        // The state is recorded before picking, so it changes even if no clip is found, and the
        // previous clip data then stays current.
        mCurState = _state;
        PlayAnimation(GenerateAnimation(_state));
    }
    
    public void PlayAnimation(AnimationData _animData)
    {
        // A null entry, which GenerateAnimation returns for an empty or unknown pool, is ignored.
        // Otherwise the entry becomes current, the listener is told, and it crossfades in over
        // mCrossfadeLenght seconds.
        if (mAnimation == null || _animData == null)
        {
            return;
        }
        mCurAnimationData = _animData;
        if (mOnChangeAnimation != null)
        {
            mOnChangeAnimation(mCurAnimationData.mWithHeadRotation);
        }
        mAnimation.CrossFade(_animData.mId, _animData.mCrossfadeLenght);
    }
    
    public bool IsPlaying()
    {
        if (mCurAnimationData == null)
        {
            return false;
        }
         
        // This is false before anything has played, and true while the clip plays and its time is
        // below its length (a ClampForever clip keeps playing past its length).
        return (mAnimation.IsPlaying(mCurAnimationData.mId) && mAnimation[mCurAnimationData.mId].time < mAnimation[mCurAnimationData.mId].length);         
    }       
    
    #endregion
    
    #region Private Methods

    /// <summary>
    /// Builds candidates from the state's pool, dropping an mDontPlayTwice entry when it was the
    /// last pick from that pool. It then draws a threshold between 0 and the highest weight and
    /// picks uniformly among the candidates whose weight reaches it.
    /// </summary>
    private AnimationData GenerateAnimation(State _state)
    {
        List<AnimationData> animList;
        List<AnimationData> possibleAnimationsList = new List<AnimationData>();
        if (mAnimationDatasMap.TryGetValue(_state, out animList))
        {
            foreach (AnimationData anim in animList)
            {
                if (!anim.mDontPlayTwice)
                {
                    possibleAnimationsList.Add(anim);
                }
                else if (_state == State.FOR_BLEND)
                {
                    if (anim.mId != mLastBlendAnimationId)
                    {
                        possibleAnimationsList.Add(anim);
                    }
                }
                else if (_state == State.FOR_CLICK)
                {
                    if (anim.mId != mLastClickAnimationId)
                    {
                        possibleAnimationsList.Add(anim);
                    }
                }                 
                else if (anim.mId != mLastAnimationId)
                {
                    possibleAnimationsList.Add(anim);
                }
            }
            
            // Concatenating 0 keeps Max from throwing on an empty candidate list; the threshold is
            // then 0, nothing qualifies and null is returned.
            float maxWeight = possibleAnimationsList.Select( anim => anim.mWeight ).Concat(new [] { 0f }).Max();
            float curWeight = Random.Range(0, maxWeight);
            // Weights 1, 2 and 4 give a maximum of 4; a threshold of 1.5 leaves the weight-2 and
            // weight-4 entries, so heavier entries qualify more often.
            List<AnimationData> suitableAnimations = possibleAnimationsList.Where( anim => anim.mWeight >= curWeight ).ToList();

            if (suitableAnimations.Count > 0)
            {               
                // The int overload of Random.Range excludes its upper bound, so the index stays
                // inside the list.
                AnimationData anim = suitableAnimations[Random.Range(0, suitableAnimations.Count)];
                if (_state == State.FOR_BLEND)
                {
                    mLastBlendAnimationId = anim.mId;
                }
                else if (_state == State.FOR_CLICK)
                {
                    mLastClickAnimationId = anim.mId;
                }                 
                else
                {
                    mLastAnimationId = anim.mId;
                }
                
                return anim;              
            }
        }
        else
        {
            // FOR_CLICK is always registered by InitAnimations, so at worst it gives an empty pool
            // rather than this error.
            Debug.LogError("Can't find animations for state : " + _state + " for object : " + this.name);
        }
        return null;
    }
    
    private void InitAnimations()
    {
        if (! mAnimationDatasMap.ContainsKey(State.FOR_CLICK))
        {
            mAnimationDatasMap.Add(State.FOR_CLICK, new List<AnimationData>());
        }
        foreach(AnimationData animData in mAnimationDatas)
        {
            if (!mAnimationDatasMap.ContainsKey(animData.mState))
            {
                mAnimationDatasMap.Add(animData.mState, new List<AnimationData>());
            }
            
            // An entry whose id has no clip is skipped, but its state has already been given a
            // pool, which may stay empty.
            if (mAnimation.GetClip(animData.mId) == null)
            {
                Debug.LogError("There is no animations with id : " + animData.mId + " for object " + this.name);
                continue;
            }
            
            AnimationState animState = mAnimation[animData.mId];
            // Blend clips go on layer 2 with additive blending, over all other clips on layer 1.
            animState.layer     = (animData.mState == State.FOR_BLEND ? 2 : 1);
            animState.blendMode = (animData.mState == State.FOR_BLEND ? AnimationBlendMode.Additive : animState.blendMode);
            // Trigger clips hold their last frame. All other clips play once and stop, which is
            // how Update notices that an IDLE or blend clip has ended.
            if (animData.mState == State.ON_TRIGGER_ENTER || animData.mState == State.ON_TRIGGER_EXIT)
            {
                animState.wrapMode  = WrapMode.ClampForever;
            }
            else
            {
                animState.wrapMode  = WrapMode.Once;
            }
            
            // A click entry lives only in the FOR_CLICK pool, yet its layer, blend mode and wrap
            // mode above still follow its own mState.
            if (animData.mPlayOnClick)
            {
                mAnimationDatasMap[State.FOR_CLICK].Add(animData);
            }
            else
            {               
                mAnimationDatasMap[animData.mState].Add(animData);
            }
        }
    }
    
    #endregion
    
    /// <summary>
    /// NONE is the default value of mCurState and makes Update skip everything after the touch
    /// check.
    /// </summary>
    [System.Serializable]
    public enum State
    {
        NONE,
        IDLE,
        ON_TRIGGER_ENTER,
        ON_TRIGGER_EXIT,
        FOR_BLEND,
        FOR_CLICK,
    }
    
    #region Subclasses
    
    /// <summary>
    /// One clip entry set in the Inspector: mId names the clip in the Animation component, and
    /// mWeight biases the random pick. mBlendDelay and mWithBlendAnimations take effect only while
    /// the entry is the current clip in the IDLE state.
    /// </summary>
    [System.Serializable]
    public class AnimationData
    {
        public string mId;
        public State mState;
        public float mWeight;
        public float mCrossfadeLenght;
        public float mBlendDelay;
        public bool  mWithBlendAnimations;
        public bool  mWithHeadRotation;
        public bool  mDontPlayTwice;
        public bool  mPlayOnClick;
    }
    
    #endregion
}

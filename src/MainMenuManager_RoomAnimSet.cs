/*
 * Runs one animated room object through begin, stay and end clips taken from a randomly picked
 * object set, and passes each phase down to nested sets. Start validates the object and picks the
 * set. Update plays the begin clip on its next call. End plays the end clip.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class MainMenuManager : MonoBehaviour
{
	public partial class RoomAnimSet
	{
		public void Start(bool _immediate)
		{
			// Validate also caches the Animation component that Start and Play rely on, so it runs
			// on every start.
			if (!Validate())
			{
				return;
			}
			
			// Copies the list so the previous pick can be excluded without changing the configured
			// sets. With three sets, the draw is between the two not current; a lone set is
			// reused.
			List<RoomObjectAnimSet> candidates = new List<RoomObjectAnimSet>(mObjectAnimSets); 
			if (mCurAnimSet != null && candidates.Count > 1)
			{
				candidates.Remove(mCurAnimSet);
			}
			
			int index = Random.Range(0, candidates.Count);
			mCurAnimSet = candidates[index];
			// NONE makes the next Update play the begin clip.
			mCurAnimState = AnimState.NONE;
			
			if (_immediate)
			{
				mAnimation.Stop();
			}
			
			// Nested sets pick and reset their own object sets the same way.
			foreach (RoomAnimSet subAnimObj in mCurAnimSet.mSubAnimSets)
			{
				subAnimObj.Start(_immediate);
			}
		}
		
		/// <summary>
		/// Moves a started set from its begin clip to its stay clip once the begin clip ends.
		/// </summary>
		public void Update()
		{
			if (mCurAnimSet == null)
			{
				return;
			}
			
			if (mCurAnimState == AnimState.NONE)
			{
				Play(AnimState.BEGIN);
			}
			else if (mCurAnimState == AnimState.BEGIN && !mAnimation.isPlaying)
			{
				Play(AnimState.STAY);
			}
		}
		
		public void End()
		{
			if (mCurAnimSet == null)
			{
				return;
			}
			
			Play(AnimState.END);
			foreach (RoomAnimSet subAnimObj in mCurAnimSet.mSubAnimSets)
			{
				subAnimObj.End();
			}
		}
		
		private void Play(AnimState _animState)
		{
			if (mCurAnimSet == null)
			{
				return;
			}
			
			string animName = string.Empty;
			if (_animState == AnimState.BEGIN)
			{
				animName = mCurAnimSet.mBeginAnim;
			}
			else if (_animState == AnimState.STAY)
			{
				animName = mCurAnimSet.mStayAnim;
			}
			else if (_animState == AnimState.END)
			{
				animName = mCurAnimSet.mEndAnim;
			}
			mCurAnimState = _animState;
			
			// An empty clip name skips playback; for END it still stops the object. Sub sets get
			// the state either way.
			if (string.IsNullOrEmpty(animName))
			{
				if (mCurAnimState == AnimState.END)
				{
					mAnimation.Stop();
				}
			}
			else if (_animState == AnimState.BEGIN)
			{
				// The begin clip starts cleanly, while the stay and end clips blend from whatever
				// is playing.
				mAnimation.Play(animName);
			}
			else
			{
				mAnimation.CrossFade(animName, mFrossFadeLenght);
			}
			
			foreach (RoomAnimSet subAnimObj in mCurAnimSet.mSubAnimSets)
			{
				subAnimObj.Play(mCurAnimState);
			}
		}

		private bool Validate()
		{
			if (mTargetObject == null)
			{
				Debug.LogError("Room anim with null target object!");
				return false;
			}
			
			mAnimation = mTargetObject.GetComponentInChildren<Animation>();
			if (mAnimation == null)
			{
				Debug.LogError("Room anim object : " + mTargetObject.name + " with null animation component!");
				return false;
			}
			
	    	if (mObjectAnimSets.Count == 0)
			{
				Debug.LogError("Room anim object : " + mTargetObject.name + " with none animations!");
				return false;
			}
			
			return true;
		}
	}
}

/*
 * Drives the episode menu by turning a camera pivot 60 degrees per room: room 0 is the start view
 * and rooms 1 to 6 follow. Drags feed SetCameraOffsetAngle. On release, the view either springs
 * back or picks the neighbouring room, and Update eases the pivot toward the target while
 * activating only nearby rooms. Arriving starts that room's decoration animations and fires
 * mOnRoomSeted. CurRoomSelected opens the door and fires mOnDoorOpened once the door clip ends.
 * Doors, animations and callbacks all use the room number minus one as their index.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class MainMenuManager : MonoBehaviour
{
	[System.Serializable]
    public class RoomObjectAnimSet
    {
        public List<RoomAnimSet> mSubAnimSets;
        public string mBeginAnim;
        public string mStayAnim;
        public string mEndAnim;
    }

	[System.Serializable]
	public partial class RoomAnimSet
	{
        public GameObject mTargetObject;
        public List<RoomObjectAnimSet> mObjectAnimSets;
		
        /// <summary>
        /// The object set picked by the last Start. It is null until then, which makes Update, End
        /// and Play do nothing.
        /// </summary>
        private RoomObjectAnimSet mCurAnimSet;
		private Animation mAnimation;
		private AnimState mCurAnimState;

        /// <summary>
        /// Cross-fade length in seconds for switching to the stay and end clips.
        /// </summary>
        public float mFrossFadeLenght = 0.3f;
	}
	
    [System.Serializable]
    public class RoomAnims
    {
        public string mRoomId;
        public List<RoomAnimSet> mAnimSets;
    }
	
	/// <summary>
	/// Playback phase of a set. NONE means a set was just picked, and Update plays its begin clip
	/// next.
	/// </summary>
	public enum AnimState { NONE, BEGIN, STAY, END };
	
	public delegate void OnRoom(int _roomNum);
	
	public KittenMainMenu mKittenMainMenu;
	
	public GameObject mMenuKitten;
	public GameObject[] mDoors;
	public GameObject[] mRoomObjects;
	
	public List<RoomAnims> mRoomAnims;
	
	private List<EpisodeDoor> mEpisodeDoors;
	
	private const int mMaxRoomNum = 6;
	
	private bool mPlayHelpEffect = false;

	private float mStartYRot = 0.0f;
	private float mCurRotOffset = 0.0f;
	/// <summary>
	/// Seconds for a one-room turn; Update scales this by how much of the turn remains.
	/// </summary>
	private float mRotateDuration = 0.5f;
	/// <summary>
	/// Seconds after a kitten tap before the current room's decorations restart.
	/// </summary>
	private float mAnimWaitDelay = 2.0f;
    
    public Camera CurCamera
    {
    	get
        {
            return mCurCamera;
        }
    }

    private Camera mCurCamera;
    private Camera mMainCamera;
    public  int mCurRoomNum = 0; // UI shows is here
    private int mCurViewRoomNum = 0; // level, dispalyed
    private int mTargetRoomNum = 0; // target room
    
	/// <summary>
	/// False while a drag holds the pivot at mCurRotOffset; true lets Update ease toward
	/// mTargetRoomNum.
	/// </summary>
	private bool mReleased = false;
	
	private bool mImmediateRoomSwitch = false;
	
	private float mReleaseTime = 0;
    private GameObject mCurDoor = null;
	private RoomAnims mCurRoomAnims = null;
	public OnRoom mOnDoorOpened;
	public OnRoom mOnRoomSeted;

    /// <summary>
    /// Time of the last kitten tap, or zero when no restart is pending. While nonzero the
    /// animations have already ended, so callers skip EndRoomAnims.
    /// </summary>
    private float mAnimEndTime = 0.0f;
    
    public void Awake()
    {
        // Swaps in the child camera and tags it MainCamera, so Camera.main (used by the kitten's
        // tap ray) resolves to it. OnDisable hands rendering back.
        mCurCamera = GetComponentInChildren<Camera>();
        mMainCamera = Camera.main;
        
        mCurCamera.enabled = true;
        mMainCamera.enabled = false;
        
        mCurCamera.tag = "MainCamera";
        
        mReleased = true;
		mReleaseTime = Time.time;

		mEpisodeDoors = new List<EpisodeDoor>();
		
		EpisodeDoor door = null;
		// Collects the doors of the rooms that have one, in room order, for GetEpisodeDoors.
		foreach (GameObject roomObj in mRoomObjects)
		{
			door = roomObj.GetComponentInChildren<EpisodeDoor>();
			if (door != null)
			{
				mEpisodeDoors.Add(door);
			}
		}

		if (mMenuKitten != null)
		{
			AnimationManager animMng = mMenuKitten.GetComponentInChildren<AnimationManager>();
			animMng.Init();
			animMng.PlayAnimation(AnimationManager.State.IDLE);
		}

		if (mKittenMainMenu != null)
		{
			mKittenMainMenu.mOnKittenMainMenu += OnKittenMainMenu;
		}
		
		LookAtMainMenu();
    }
    
    public void OnDisable()
    {
        if (mCurCamera != null)
        {
            mCurCamera.enabled = false;
        }
        if (mMainCamera != null)
        {
            mMainCamera.enabled = true;
        }
    }
    
    public void Update()
    {
        // A door opened by CurRoomSelected counts as done once its clip stops.
        if (mCurDoor != null && !mCurDoor.animation.isPlaying)
        {
            CurRoomDone();
        }

        if (mCurRoomAnims != null)
		{
			foreach (RoomAnimSet animSet in mCurRoomAnims.mAnimSets)
			{
				animSet.Update();
			}
		}

		// With the 2 s delay, a tap at 10 s restarts the decorations on the first frame after 12
		// s.
		if (mAnimEndTime > 0.0f && Time.time - mAnimEndTime > mAnimWaitDelay)
		{
			StartCurRoomAnims(false);
			mAnimEndTime = 0.0f;
		}

		// Defaults to the drag offset, so an unreleased drag is shown directly.
		float offset = mCurRotOffset;
		if (mReleased)
		{
			if (mCurRoomNum == mTargetRoomNum)
			{
				float timeMultiplier = 1.0f;
				if (Mathf.Abs(mCurRotOffset) > 0.0f)
				{
					// Spring-back time scales with the drag. A 30 degree drag gives a multiplier
					// of 0.5, so 0.25 s with the 0.5 s duration.
					timeMultiplier = Mathf.Abs(mCurRotOffset) / 60.0f;
				}
				float time = (Time.time - mReleaseTime) / (mRotateDuration * timeMultiplier);
				if (time < 1.0f)
				{
					offset = Mathf.Lerp(mCurRotOffset, 0.0f, time);
				}
                else if (mOnRoomSeted != null && !IsStay())
				{
                    // IsStay is false here only while a nonzero offset remains. The callback
                    // therefore fires once per spring-back, and the offset is then cleared.
                    mOnRoomSeted((mCurRoomNum - 1));
					offset = mCurRotOffset = 0.0f;
				}
			}
			else
			{
				float timeMultiplier = 1.0f;
				int roomCount = Mathf.Abs(mTargetRoomNum - mCurRoomNum);

				if (Mathf.Abs(mCurRotOffset) > 0.0f)
				{
					// Only the part of the turn the drag has not covered is timed. One room with a
					// 20 degree drag gives (60 - 20) / 60, about 0.67. A full 60 degree drag would
					// give zero, hence the reset to 1.
					timeMultiplier = (60.0f * roomCount - Mathf.Abs(mCurRotOffset)) / 60.0f;
				}
				if (timeMultiplier == 0.0f)
				{
					timeMultiplier = 1.0f;
				}
				// Dividing by roomCount makes a multi-room turn last roomCount base durations. The
				// sine turns linear progress into an ease-out.
				float time = (Time.time - mReleaseTime) / (mRotateDuration * timeMultiplier) / roomCount;
				float blendTime = Mathf.Sin((time) * (Mathf.PI / 2.0f));

				// Turns from the drag offset to the whole distance, for example up to 120 degrees
				// when two rooms ahead.
				offset = Mathf.Lerp(mCurRotOffset, 60.0f * roomCount * Mathf.Sign(mTargetRoomNum - mCurRoomNum), blendTime);
				
				if (time >= 1.0f)
				{
					// The base rotation now includes the target room, so the offset is cleared to
					// avoid turning twice.
					SetCurRoomNum(mTargetRoomNum);
					offset = mCurRotOffset = 0.0f;
					
					if (mOnRoomSeted != null)
					{
						mOnRoomSeted((mCurRoomNum - 1));
					}
				}
				else
				{
					// Tracks which room the camera is passing so SetRoomView activates its
					// neighbours mid-turn. Halfway through a move from 1 to 3, this reads 2.
					int checkViewRoomNum = (mCurRoomNum + Mathf.RoundToInt((mTargetRoomNum - mCurRoomNum) * blendTime));
					if (mCurViewRoomNum != checkViewRoomNum)
					{
						mCurViewRoomNum = checkViewRoomNum;
						SetRoomView(mCurViewRoomNum);
					}
				}
			}
		}
		
		Vector3 rot = mCurCamera.transform.parent.localEulerAngles;
		// Room 2 with a 10 degree drag sits at start + 130.
		rot.y = mStartYRot + mCurRoomNum * 60.0f + offset;
		mCurCamera.transform.parent.localEulerAngles = rot;
    }
    
    public void LookAtMainMenu()
    {
		EndRoomAnims();
		mCurRoomAnims = null;

		// SetCurRoomNum never skips room 0, so the view is reapplied even when already there. Room
		// 0 has no animation set, so none starts.
		SetCurRoomNum(0);
		
		mCurViewRoomNum = 0;
		mTargetRoomNum = 0;
		
		mReleased = true;
		mAnimEndTime = 0.0f;
	
		mKittenMainMenu.transform.parent.animation.Stop();
		mKittenMainMenu.transform.position = Vector3.zero;
    }
    
    public void LookAtRoom(int _roomNum, bool _immediate)
    {
        // Only rooms 1 to 6 are accepted; the start view goes through LookAtMainMenu.
        if (_roomNum < 1 || _roomNum > mMaxRoomNum)
        {
            return;
        }

		mImmediateRoomSwitch = _immediate;
		
		mReleased = true;
		mCurRotOffset = 0.0f;
		mCurViewRoomNum = mCurRoomNum;
		mTargetRoomNum = _roomNum;
		
		// With mCurRotOffset just cleared, this only restamps mReleaseTime, so easing is timed
		// from now.
		ReleaseCameraOffsetAngle();

		// An immediate switch restarts the target's decorations from a stopped state.
		// SetCurRoomNum below then skips starting them again because mImmediateRoomSwitch is still
		// set.
		if (mImmediateRoomSwitch)
		{
			BeginRoomAnims(mTargetRoomNum, mImmediateRoomSwitch);
		}
		else if (mAnimEndTime == 0.0f)
		{
			EndRoomAnims();
		}
		
		// A normal move to another room is left to Update. An immediate switch, or a request for
		// the same room, snaps the pivot now.
		if (!mImmediateRoomSwitch && mCurRoomNum != mTargetRoomNum)
		{
			SoundSystem.Instance.PlaySound("RoomSlide", false);
		}
		else
		{
			SetCurRoomNum(mTargetRoomNum);
			
			Vector3 rot = mCurCamera.transform.parent.localEulerAngles;
			rot.y = mStartYRot + mCurRoomNum * 60.0f;
			mCurCamera.transform.parent.localEulerAngles = rot;	
		}
		
		// Cleared so that later SetCurRoomNum calls from Update start room animations again.
		mImmediateRoomSwitch = false;
    }
    
    public int LookAtNextRoom()
    {
        if (mCurRoomNum == mMaxRoomNum)
        {
            return mCurRoomNum;
        }

		// While a move is under way, the pending target is returned unchanged, so moves do not
		// chain.
		if (mCurRoomNum != mTargetRoomNum)
		{
			return mTargetRoomNum;
		}
		
		mTargetRoomNum = mCurRoomNum + 1;
		
		if (mAnimEndTime == 0.0f)
		{
			EndRoomAnims();
		}

		// Restamps the easing start. When called from ReleaseCameraOffsetAngle, the nested
		// LookAtNextRoom returns early because the target already differs.
		ReleaseCameraOffsetAngle();
		SoundSystem.Instance.PlaySound("RoomSlide", false);

		return mTargetRoomNum;
    }
    
    public int LookAtPrevRoom()
    {
        if (mCurRoomNum == 1)
        {
            return mCurRoomNum;
        }
        
        if (mCurRoomNum != mTargetRoomNum)
		{
			return mTargetRoomNum;
		}
		
		mTargetRoomNum = mCurRoomNum - 1;

		if (mAnimEndTime == 0.0f)
		{
			EndRoomAnims();
		}

		ReleaseCameraOffsetAngle();
		SoundSystem.Instance.PlaySound("RoomSlide", false);

		return mTargetRoomNum;
    }
    
    public void SetCameraOffsetAngle(float _yRotOffset)
    {
   		// Drags past the first and last rooms are refused. The offset is capped at one room, so 75
   		// becomes 60.
   		if ((mCurRoomNum == 1 && _yRotOffset < 0.0f) ||
			(mCurRoomNum == mMaxRoomNum && _yRotOffset > 0.0f))
		{
			return;
		}
		
		if (Mathf.Abs(_yRotOffset) > 60.0f)
		{
			_yRotOffset = 60.0f * Mathf.Sign(_yRotOffset);
		}
		
		mCurRotOffset = _yRotOffset;
		
		mReleased = false;
    }
    
    public void ReleaseCameraOffsetAngle()
    {
		mReleased = true;
		mReleaseTime = Time.time;
		
		// Small drags spring back: 3 degrees stays in the current room, while 12 degrees moves to
		// the next room (positive) or the previous room (negative).
		if (Mathf.Abs(mCurRotOffset) > 5.0f)
		{
			if (Mathf.Sign(mCurRotOffset) > 0.0f)
			{
				LookAtNextRoom();
			}
			else
			{
				LookAtPrevRoom();
			}
		}
    }
    
    public void PlayHelpEffect()
    {
    	mPlayHelpEffect = true;
		
		// Layers an additive glow over whatever the first door is playing. mPlayHelpEffect makes
		// SetCurRoomNum repeat this whenever room 1 is shown again.
		GameObject door = mDoors[0];
		if (door.active && door.animation != null)
		{
			door.animation["doors_glow"].blendMode = AnimationBlendMode.Additive;
			door.animation.PlayQueued("doors_glow", QueueMode.PlayNow);
		}
	}

	public void CurRoomSelected(bool _canBeOpened)
	{
		// Ignored while a door is already opening.
		if (mCurDoor != null)
		{
			return;
		}
		
		if (mDoors.Length == 0)
		{
			return;
		}
		
		if (mDoors.Length < mCurRoomNum)
		{
			return;
		}
		
		// An openable room plays its door clip first, and Update reports when the clip ends;
		// otherwise the room is reported at once.
		if (_canBeOpened)
		{
            if (mAnimEndTime == 0.0f)
			{
				EndRoomAnims();
			}
			
			mAnimEndTime = 0.0f;
			
			mCurDoor = mDoors[mCurRoomNum - 1];
            if (mCurDoor.animation != null)
            {
	            SoundSystem.Instance.PlaySound("OpenDoor");
    	        mCurDoor.animation.Play("doors_open01");
    	    }
    	    else
    	    {
    	        CurRoomDone();
            }
        }
        else
        {
	        CurRoomDone();
		}
	}

	public bool PrevEnabled()
	{
		// Uses the target room, so the buttons reflect a move that is already under way.
		return(mTargetRoomNum > 1);
	}
	
	public bool NextEnabled()
	{
		return(mTargetRoomNum < mMaxRoomNum);
	}
	
	public bool IsStay()
	{
		return(mReleased && mCurRotOffset == 0.0f && mTargetRoomNum == mCurRoomNum);
	}
	
	public List<EpisodeDoor> GetEpisodeDoors()
	{
		return mEpisodeDoors;
	}
	
    private void SetCurRoomNum(int _roomNum)
    {
        if (mCurRoomNum == _roomNum && _roomNum != 0)
        {
            return;
        }
        
        mCurRoomNum = _roomNum;
        SetRoomView(mCurRoomNum);

        if (!mImmediateRoomSwitch)
        {
            BeginRoomAnims(mCurRoomNum, false);
        }        
        
        if (_roomNum == 1 && mPlayHelpEffect)
        {
            PlayHelpEffect();
        }
    }
    
    private void SetRoomView(int _roomNum)
	{
		for (int i = 0; i < mRoomObjects.Length; i++)
		{
			// Only the room and its immediate neighbours stay active; for room 3 that is elements
			// 2, 3 and 4.
			mRoomObjects[i].SetActiveRecursively(i == _roomNum || i == _roomNum - 1 || i == _roomNum + 1);
		}
	}

	private void OnKittenMainMenu()
	{
		EndRoomAnims();
		// Marks the tap time so that Update restarts the decorations after mAnimWaitDelay.
		mAnimEndTime = Time.time;
	}

	private void CurRoomDone()
	{
		if (mCurDoor != null && mCurDoor.animation != null)
		{
			mCurDoor.animation.Play("doors_close01");
		}
		mCurDoor = null;
		
		if (mOnDoorOpened != null)
		{
			mOnDoorOpened((mCurRoomNum - 1));
		}
	}
	
	private void BeginRoomAnims(int _roomNum, bool _immediate)
	{
		// Rooms are one-based and mRoomAnims is zero-based. Room 0 and rooms without an entry
		// leave the current set untouched.
		_roomNum--;
		if (_roomNum < 0 || mRoomAnims.Count == 0 || _roomNum >= mRoomAnims.Count)
		{
			return;
		}
		
		// An immediate start skips the end clips because RoomAnimSet.Start stops the animation
		// itself.
		if (!_immediate && mAnimEndTime == 0.0f)
		{
			EndRoomAnims();
		}
		
		// Any pending kitten-tap restart is dropped in favour of this start.
		mAnimEndTime = 0.0f;
		
		mCurRoomAnims = mRoomAnims[_roomNum];
		StartCurRoomAnims(_immediate);
	}

	private void StartCurRoomAnims(bool _immediate)
	{
		// The start screen's view (room 0) has no decorations, yet a tap on its kitten restarts them.
		if (mCurRoomAnims == null)
		{
			return;
		}
		
		foreach (RoomAnimSet animSet in mCurRoomAnims.mAnimSets)
		{
			animSet.Start(_immediate);
		}
	}

	private void EndRoomAnims()
	{
		if (mCurRoomAnims == null)
		{
			return;
		}
		

		foreach (RoomAnimSet animSet in mCurRoomAnims.mAnimSets)
		{
			animSet.End();
		}
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The root of a level's objects. When the level begins it joins the ravel, the kitten, the
/// camera and the drag effect; a pull on the ravel and its release flick the ravel away from the
/// pull, and the kitten's catch or loss ends the level.
/// </summary>
public class GameManager : MonoBehaviour
{
    public delegate void OnLevelDoneDelegate(bool _win, int _ravelsCount);
    public OnLevelDoneDelegate mOnLevelDone;
    public System.Action mOnShowHintHelp;

    /// <summary>
    /// The camera's zone: x within [x, x + width] and z within [y + height, y], so height is
    /// negative.
    /// </summary>
    public Rect mFloatZone;

    /// <summary>
    /// The longest pull that counts, in world units; a longer one flicks as hard.
    /// </summary>
    public float mMaxPull = 4f;

    /// <summary>
    /// The ravel's speed for each unit of pull.
    /// </summary>
    public float mFlickSpeed = 4f;

    /// <summary>
    /// Flicks that come to rest without a catch before the hint help shows, once a level.
    /// </summary>
    public int mFlicksBeforeHintHelp = 5;

    // A shorter pull is a tap on the ravel, not a flick. A ravel slower than mStopSpeed has
    // stopped and comes back for the next flick.
    const float mMinPull = 0.1f;
    const float mStopSpeed = 0.5f;

    Ravel mRavel;
    Kitten mKitten;
    GameCamera mGameCamera;
    CameraMover mCameraMover;
    DragEffect mDragEffect;

    bool mPulling = false;
    // From the ravel to the pull point, flat and no longer than mMaxPull.
    Vector3 mPull;

    // mPaused while a purchase waits, mMenuPaused while the pause menu is open.
    bool mPaused = false;
    bool mMenuPaused = false;
    Vector3 mPausedVelocity;

    bool mLevelEnded = false;
    bool mRavelLost = false;
    int mMissedFlicks = 0;
    bool mHintHelpShown = false;

    List<GameObject> mHintPoints = new List<GameObject>();

    public int UsedRavels { get; private set; }

    public void Pause()
    {
        mPaused = true;
        EndPull();

        if (mRavel != null && mRavel.IsKicked && !mRavel.rigidbody.isKinematic)
        {
            mPausedVelocity = mRavel.rigidbody.velocity;
            mRavel.rigidbody.isKinematic = true;
        }
    }

    public void Resume()
    {
        if (!mPaused)
        {
            return;
        }
        mPaused = false;

        if (mRavel != null && mRavel.IsKicked && mRavel.rigidbody.isKinematic)
        {
            mRavel.rigidbody.isKinematic = false;
            mRavel.rigidbody.velocity = mPausedVelocity;
        }
    }

    /// <summary>
    /// The ravel, kitten, camera and count back to the start of the level.
    /// </summary>
    public void Reset()
    {
        ResetLevel();

        if (mKitten != null)
        {
            mKitten.Reset();
        }
    }

    /// <summary>
    /// Before the level's scene is loaded again.
    /// </summary>
    public void Replay()
    {
        Reset();
    }

    /// <summary>
    /// Shows the hint path of the loaded scene. The first showing of a level uses the hourly free
    /// hint, so its time is kept in the options.
    /// </summary>
    public void ShowHint(bool _again)
    {
        if (mHintPoints.Count == 0)
        {
            Queue<Vector3> points = WaypointManager.LoadWaypoints(Application.loadedLevelName);
            if (points != null)
            {
                foreach (Vector3 point in points)
                {
                    GameObject hintPoint = new GameObject("HintPoint");
                    hintPoint.transform.parent = transform;
                    hintPoint.transform.position = point;
                    mHintPoints.Add(hintPoint);
                }
            }
        }

        foreach (GameObject hintPoint in mHintPoints)
        {
            hintPoint.active = true;
        }
        Debug.Log("Hint path: " + mHintPoints.Count + " points");

        if (!_again)
        {
            OptionsManager.Instance.mLastHintUseTime = (DateTime.Now - new DateTime(2012, 1, 1)).TotalSeconds;
            OptionsManager.Instance.SaveOptions();
            AchievementManager.Instance.AchievementDone("com.zalrizo.wakethecat.hint");
        }
    }

    public void HideHint()
    {
        foreach (GameObject hintPoint in mHintPoints)
        {
            hintPoint.active = false;
        }
    }

    void OnLevelBegin()
    {
        mLevelEnded = false;

        mRavel = FindObjectOfType(typeof(Ravel)) as Ravel;
        if (mRavel == null)
        {
            Debug.LogError("Can't find Ravel Object on Level!");
            return;
        }

        mKitten = FindObjectOfType(typeof(Kitten)) as Kitten;
        if (mKitten != null)
        {
            mKitten.mOnRavel = OnKittenRavel;
        }

        Core core = FindObjectOfType(typeof(Core)) as Core;
        if (core != null && core.mCameraObject != null)
        {
            mGameCamera = core.mCameraObject.GetComponent<GameCamera>();
            mCameraMover = core.mCameraObject.GetComponentInChildren<CameraMover>();
        }

        // The camera follows the ravel on x and z, so each try starts over the ravel's start, at
        // the camera's height.
        if (mGameCamera != null)
        {
            Vector3 start = mRavel.transform.position;
            start.y = mGameCamera.transform.position.y;
            mGameCamera.SetData(mRavel, start, mFloatZone);
            mGameCamera.mOnLossRavel = OnLossRavel;
        }
        if (mCameraMover != null)
        {
            mCameraMover.SetData(mFloatZone);
        }

        DragEffect[] effects = GetComponentsInChildren<DragEffect>(true);
        if (effects.Length > 0)
        {
            mDragEffect = effects[0];
            mDragEffect.gameObject.active = false;
        }

        ResetLevel();
    }

    void OnLevelEnd()
    {
        mLevelEnded = true;
        EndPull();

        // The pause menu may have frozen the level before its buttons left it.
        Time.timeScale = 1f;

        if (mGameCamera != null)
        {
            mGameCamera.mOnLossRavel = null;
        }
    }

    void OnLevelPause(bool _pause)
    {
        mMenuPaused = _pause;
        if (_pause)
        {
            EndPull();
        }
    }

    void ResetLevel()
    {
        EndPull();

        UsedRavels = 0;
        mMissedFlicks = 0;
        mRavelLost = false;

        if (mRavel != null)
        {
            mRavel.Reset();
        }
        if (mGameCamera != null)
        {
            mGameCamera.Reset();
        }
    }

    void Update()
    {
        if (mRavel == null || mPaused || mLevelEnded || mRavelLost)
        {
            return;
        }

        // A flicked ravel that comes to rest in view was missed: it is back at the start for the
        // next flick.
        if (mRavel.IsKicked && !mRavel.IsCatched && mRavel.rigidbody.velocity.sqrMagnitude < mStopSpeed * mStopSpeed)
        {
            mRavel.Reset();
            if (mGameCamera != null)
            {
                mGameCamera.Reset();
            }

            mMissedFlicks++;
            if (!mHintHelpShown && mMissedFlicks >= mFlicksBeforeHintHelp)
            {
                mHintHelpShown = true;
                if (mOnShowHintHelp != null)
                {
                    mOnShowHintHelp();
                }
            }
        }
    }

    void OnGUI()
    {
        // After the screens' elements, so a press that a button took never reaches the ravel.
        GUI.depth = 100;

        Event e = Event.current;
        if (e.type == EventType.MouseDown)
        {
            if (CanFlick() && PointerOnRavel(e.mousePosition))
            {
                BeginPull();
            }
        }
        else if (e.type == EventType.MouseDrag && mPulling)
        {
            Pull(e.mousePosition);
        }
        else if (e.type == EventType.MouseUp && mPulling)
        {
            Pull(e.mousePosition);
            Flick();
        }
    }

    bool CanFlick()
    {
        return mRavel != null && !mPaused && !mMenuPaused && !mLevelEnded && !mRavel.IsKicked && !mRavel.IsCatched;
    }

    bool PointerOnRavel(Vector2 _guiPoint)
    {
        if (Camera.main == null)
        {
            return false;
        }

        RaycastHit hit;
        return mRavel.collider.Raycast(PointerRay(_guiPoint), out hit, 1000f);
    }

    /// <summary>
    /// GUI points count y down from the top, screen points y up from the bottom.
    /// </summary>
    Ray PointerRay(Vector2 _guiPoint)
    {
        return Camera.main.ScreenPointToRay(new Vector3(_guiPoint.x, Screen.height - _guiPoint.y, 0f));
    }

    void BeginPull()
    {
        mPulling = true;
        mPull = Vector3.zero;

        if (mCameraMover != null)
        {
            mCameraMover.Hold(true);
        }

        if (mDragEffect != null)
        {
            mDragEffect.gameObject.active = true;
            mDragEffect.SetData(mMaxPull);
            mDragEffect.SetStartPos(mRavel.transform.position);
        }
    }

    /// <summary>
    /// The pull point is where the pointer meets the level plane through the ravel.
    /// </summary>
    void Pull(Vector2 _guiPoint)
    {
        if (Camera.main == null)
        {
            return;
        }

        Vector3 ravelPos = mRavel.transform.position;
        Ray ray = PointerRay(_guiPoint);
        float enter;
        if (!new Plane(Vector3.up, ravelPos).Raycast(ray, out enter))
        {
            return;
        }

        Vector3 pull = ray.GetPoint(enter) - ravelPos;
        pull.y = 0f;
        if (pull.magnitude > mMaxPull)
        {
            pull = pull.normalized * mMaxPull;
        }
        mPull = pull;

        if (mDragEffect != null && mPull.sqrMagnitude > 0.0001f)
        {
            mDragEffect.SetTargetPos(ravelPos + mPull);
        }
    }

    void Flick()
    {
        Vector3 pull = mPull;
        EndPull();

        if (pull.magnitude < mMinPull)
        {
            return;
        }

        mRavel.Kick(-pull * mFlickSpeed);
        UsedRavels++;
    }

    void EndPull()
    {
        if (!mPulling)
        {
            return;
        }
        mPulling = false;

        if (mDragEffect != null)
        {
            mDragEffect.gameObject.active = false;
        }
        if (mCameraMover != null)
        {
            mCameraMover.Hold(false);
        }
    }

    void OnKittenRavel(bool _catched)
    {
        // A level left through the pause menu has already ended.
        if (mLevelEnded)
        {
            return;
        }
        mLevelEnded = true;

        if (mOnLevelDone != null)
        {
            mOnLevelDone(_catched, UsedRavels);
        }
    }

    void OnLossRavel()
    {
        mRavelLost = true;

        if (mKitten != null)
        {
            mKitten.RavelLost();
        }
    }
}

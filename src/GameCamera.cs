/*
 * Follows a kicked or caught Ravel across a level, clamping the camera target to a rectangular
 * zone and easing toward it with SmoothDamp. It raises a one-shot callback when a kicked Ravel
 * leaves the view frustum. SetData supplies the Ravel, the start position and the zone. Reset then
 * places the camera, computes the frustum planes and the floor point under the screen centre, and
 * must run before Update relies on them. Each move recomputes both, so the loss test uses the
 * current view.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    /// <summary>
    /// Raised at most once per Reset, when a kicked Ravel's bounds fall wholly outside the frustum.
    /// </summary>
    public delegate void OnLossRavel();
    public OnLossRavel mOnLossRavel;

    private Camera mCamera;
    private Ravel mRavel;
    private Vector3 mStartPos;
    private Rect mFloatZone;

    private Plane[] mFrustumPlanes;
    /// <summary>
    /// Floor point hit by a ray through the viewport centre; the follow logic compares the Ravel's
    /// x and z against it.
    /// </summary>
    private Vector3 mLookPoint;

    /// <summary>
    /// Latch that stops mOnLossRavel from firing again until Reset clears it.
    /// </summary>
    private bool mRavelLosted;

    private float mSmoothTime = 0.1f;
    /// <summary>
    /// SmoothDamp's running velocity, carried between frames so the easing stays continuous.
    /// </summary>
    private Vector3 mVelocity = Vector3.zero;

    private HideEffect mHideEffect;
    private CameraMover mMover;

	public void Awake ()
    {	
        DontDestroyOnLoad(gameObject);

        mCamera = GetComponentInChildren<Camera>();
        mHideEffect = GetComponentInChildren<HideEffect>();
        mMover = GetComponentInChildren<CameraMover>();
    }
	
	public void Update ()
    {
        if (mRavel == null)
        {
            return;
        }

        // The camera stays still until the Ravel has been kicked or caught.
        if( !mRavel.IsKicked && !mRavel.IsCatched )
        {
            return;
        }

        // A zone with zero width and height turns following off; only the loss test below still
        // runs.
        if (mFloatZone.width != 0 || mFloatZone.height != 0)
        {
            Vector3 newPos = transform.position;
            Vector3 ravelPos = mRavel.transform.position;

            // On each axis where the Ravel differs from the look point, the target takes the
            // Ravel's coordinate; when they are equal, the current camera coordinate is kept.
            if (ravelPos.x > mLookPoint.x)
            {
                newPos.x = ravelPos.x;
            }
            else if (ravelPos.x < mLookPoint.x)
            {
                newPos.x = ravelPos.x;
            }

            if (ravelPos.z < mLookPoint.z)
            {
                newPos.z = ravelPos.z;
            }
            else if (ravelPos.z > mLookPoint.z)
            {
                newPos.z = ravelPos.z;
            }

            // The x target is clamped into [x, x + width]; for example, x = -5 and width = 10 keep
            // it within -5..5.
            newPos.x = newPos.x > mFloatZone.x + mFloatZone.width ? mFloatZone.x + mFloatZone.width : newPos.x;
            newPos.x = newPos.x < mFloatZone.x ? mFloatZone.x : newPos.x;
            // z is pushed to at least y + height and then to at most y, so the zone's height is
            // taken as zero or negative; for example, y = 10 and height = -20 keep z within
            // -10..10.
            newPos.z = newPos.z < mFloatZone.y + mFloatZone.height ? mFloatZone.y + mFloatZone.height : newPos.z;
            newPos.z = newPos.z > mFloatZone.y ? mFloatZone.y : newPos.z;

            SetPos( newPos );
        }

        // TestPlanesAABB returns false once the collider's bounds lie wholly outside the frustum
        // planes.
        if (mRavel.IsKicked && !GeometryUtility.TestPlanesAABB(mFrustumPlanes, mRavel.collider.bounds) && !mRavelLosted)
        {
            mRavelLosted = true;

            if( mOnLossRavel != null )
            {
                mOnLossRavel();
            }
        }
    }

    public void Init()
    {
        // Screens with an aspect below 1.5 (a 4:3 screen is about 1.33) get a fixed local height
        // on the child camera.
        if (mCamera.aspect < 1.5f)
        {
            Vector3 newPosSmall = mCamera.gameObject.transform.localPosition;
            newPosSmall.y = 25.5f;
            mCamera.gameObject.transform.localPosition = newPosSmall;
        }
    }

    public void SetData(Ravel _ravel, Vector3 _startPos, Rect _floatZone)
    {
        // A null Ravel is rejected and the previous data is kept.
        if (_ravel == null)
        {
            Debug.LogError("Try to set null ravel to GameCamera");
            return;
        }

        mRavel = _ravel;
        mStartPos = _startPos;
        mFloatZone = _floatZone;
    }

    public void Reset()
    {
        mRavelLosted = false;
        transform.position = mStartPos;

        // The planes are recomputed after placing the camera, because the loss test in Update
        // reads them.
        mFrustumPlanes = GeometryUtility.CalculateFrustumPlanes( mCamera );

        InitLookPoint();

        mHideEffect.HideBegin();

        if( mMover != null )
        {
            mMover.Reset();
        }
    }

    private void SetPos( Vector3 _newPos )
    {
        // An unchanged target skips the easing and the refresh of the frustum and look point.
        if( transform.position == _newPos )
        {
            return;
        }

        // With a 0.1 s smooth time the camera covers only part of the gap each frame, so Update
        // keeps calling this until the camera arrives.
        Vector3 target = Vector3.SmoothDamp(transform.position, _newPos, ref mVelocity, mSmoothTime);

        transform.position = target;
        mFrustumPlanes = GeometryUtility.CalculateFrustumPlanes(mCamera);

        InitLookPoint();

        if (mMover != null)
        {
            mMover.Reset();
        }
    }

    private void InitLookPoint()
    {
        Ray centerRay = mCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));

        RaycastHit[] hits = Physics.RaycastAll(centerRay, 1024f);
        foreach (RaycastHit hit in hits)
        {
            // The first hit on the Floor layer in the returned array wins; if no hit is on Floor,
            // the previous look point stays.
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Floor"))
            {
                mLookPoint = hit.point;
                break;
            }
        }
    }
}

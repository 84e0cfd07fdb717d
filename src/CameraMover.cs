/*
 * Lets the player drag the camera across the floor with the left mouse button. Ground points come
 * from rays cast through screen positions that hit the Floor layer. The camera keeps the
 * horizontal direction and distance to its look point that Reset measured at Awake. MoveTo sets a
 * target position, and Update eases the camera toward it.
 */
using UnityEngine;

public class CameraMover : MonoBehaviour {
	public float mSpeed = 3.0f;
	public Vector3 mLookTo;
	public float mDistance;
	public Vector3 mNextCamPosition;
	public Vector3 mLookPoint;

	private Vector3? mMousePrevPos = null;
	private Camera mCamera = null;
	/// <summary>
	/// Bounds for the look point. Its x and width bound x, and y and y+height bound z, with y as
	/// the upper z bound. Example: y=10 and height=-20 keeps z within -10..10.
	/// </summary>
	public Rect mFloatZone;
	private bool mHold = false;

	public void MoveTo(Vector3 _toPoint) {
		// A zone of zero size makes MoveTo do nothing at all.
		if (mFloatZone.width != 0 || mFloatZone.height != 0) {
			_toPoint.x = _toPoint.x > mFloatZone.x + mFloatZone.width ? mFloatZone.x + mFloatZone.width : _toPoint.x;
			_toPoint.x = _toPoint.x < mFloatZone.x ? mFloatZone.x : _toPoint.x;
			_toPoint.z = _toPoint.z < mFloatZone.y + mFloatZone.height ? mFloatZone.y + mFloatZone.height : _toPoint.z;
			_toPoint.z = _toPoint.z > mFloatZone.y ? mFloatZone.y : _toPoint.z;

			mLookPoint = _toPoint;
			// The look point takes the camera's height, and mLookTo has no y part, so moving never
			// changes the camera's height.
			mLookPoint.y = transform.position.y;
			mNextCamPosition = mLookPoint + mLookTo * mDistance;
		}
	}

	public void SetData(Rect _floatZone) {
		mFloatZone = _floatZone;
	}

	// Use this for initialization
	public void Awake () {
		mCamera = GetComponentInChildren<Camera>();
		Reset();
	}

	/// <summary>
	/// Clearing the previous position means a drag must start with a new mouse-down after holding
	/// ends.
	/// </summary>
	public void Hold(bool _hold) {
		mHold = _hold;
		mMousePrevPos = null;
	}

	public void Reset() {
		// Reset uses the floor point under the screen centre. If the ray misses the floor, the
		// offset fields keep their old values.
		Vector3? collision = GetGroundCollision(new Vector2(Screen.width/2,Screen.height/2));
		if (!collision.HasValue)
			return;

		mLookPoint = collision.Value;
		mLookTo = transform.position - mLookPoint;
		mLookTo.y = 0;
		mDistance = mLookTo.magnitude;
		mLookTo.Normalize();

		mNextCamPosition = transform.position;
	}
	
	// Update is called once per frame
	private void Update () {
		if (transform.position != mNextCamPosition) {
			// Each frame covers a fraction of the remaining distance. Example: speed 3 at 60 fps
			// moves 5% of the way, which gives an easing-out motion.
			Vector3 pos = Vector3.Lerp(transform.position, mNextCamPosition, Time.deltaTime * mSpeed);
			transform.position = pos;
			// Snaps to the target once within 0.001 squared (about 0.03 units), so the lerp ends
			// instead of creeping forever.
			if ((transform.position - mNextCamPosition).sqrMagnitude <= 0.001) {
				transform.position = mNextCamPosition;
			}
		}
	}

	private Vector3? GetGroundCollision(Vector2 _pos) {
		Ray ray = mCamera.ScreenPointToRay(_pos);
		RaycastHit[] hits = Physics.RaycastAll(ray);
		foreach(RaycastHit hit in hits) {
			if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Floor")) {
				return hit.point;
			}
		}
		return null;
	}


	private void OnGUI() {
		if (Event.current.type == EventType.MouseDown && Event.current.button == 0 && !mHold) {
			mMousePrevPos = Input.mousePosition;
		}

		if (Event.current.type == EventType.MouseUp && Event.current.button == 0) {
			mMousePrevPos = null;
		}

		if (Event.current.type == EventType.MouseDrag && Event.current.button == 0 && !mHold) {
			// Shifting the look point by the floor difference between the previous and current
			// cursor keeps the grabbed floor point under the cursor.
			if (mMousePrevPos != null) {
				Vector3? cur = GetGroundCollision(Input.mousePosition);
				Vector3? prv = GetGroundCollision(mMousePrevPos.Value);
				if (prv.HasValue && cur.HasValue) {
					MoveTo(mLookPoint + (prv.Value - cur.Value));
				}
				mMousePrevPos = Input.mousePosition;
			}
		}
	}
}

/*
 * Pins the object's position and/or rotation to the values captured in Awake. It reapplies them in
 * LateUpdate, after Update has run in every script that frame.
 */
using UnityEngine;

public class Freezer : MonoBehaviour {
	public bool mLockPos = false;
	public bool mLockRot = false;

	private Vector3 mPos;
	private Vector3 mRot;

	public void Awake() {
		mPos = transform.position;
		mRot = transform.eulerAngles;
	}

	public void LateUpdate() {
		if (mLockPos) {
			transform.position = mPos;
		}

		if (mLockRot) {
			transform.eulerAngles =  mRot;
		}
	}
}

/*
 * SetTargetObject and LockRotation only set the fields that Update reads each frame; a null target
 * or a lock leaves the rotation unchanged.
 */
using UnityEngine;

/// <summary>
/// Turns the object about the vertical axis toward its target, at most mSpeed degrees a second.
/// </summary>
public class BodyRotate : MonoBehaviour
{
    public float mSpeed = 180f;

    GameObject mTarget = null;
    bool mLocked = false;

    public void SetTargetObject(GameObject _target)
    {
        mTarget = _target;
    }

    public void LockRotation(bool _lock)
    {
        mLocked = _lock;
    }

    public void Update()
    {
        if (mTarget == null || mLocked)
        {
            return;
        }

        Vector3 direction = mTarget.transform.position - transform.position;
        direction.y = 0f;
        // A target almost straight above or below gives no usable heading, so the turn is skipped.
        if (direction.sqrMagnitude < 0.0001f)
        {
            return;
        }

        Vector3 euler = transform.eulerAngles;
        // Atan2(x, z) gives the yaw from +z toward +x, so a direction of (1, 0, 1) gives 45
        // degrees; the current pitch and roll are kept.
        Quaternion target = Quaternion.Euler(euler.x, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg, euler.z);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, target, mSpeed * Time.deltaTime);
    }
}

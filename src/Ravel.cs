using UnityEngine;

/// <summary>
/// The ball of yarn: it waits still at its start until flicked, and plays the collision sound of
/// whatever it hits.
/// </summary>
public class Ravel : MonoBehaviour
{
    Vector3 mStartPos;
    bool mHasStart = false;
    bool mKicked = false;
    bool mCatched = false;

    public bool IsKicked
    {
        get { return mKicked; }
    }

    public bool IsCatched
    {
        get { return mCatched; }
    }

    public void Start()
    {
        Reset();
    }

    public void Reset()
    {
        // The start is taken on the first reset rather than in Awake, so the position the level
        // gives it after adding it counts.
        if (!mHasStart)
        {
            mStartPos = transform.position;
            mHasStart = true;
        }

        mKicked = false;
        mCatched = false;

        transform.position = mStartPos;
        rigidbody.velocity = Vector3.zero;
        rigidbody.isKinematic = true;
    }

    public void SetCatched()
    {
        mCatched = true;
    }

    public void Kick(Vector3 _velocity)
    {
        mKicked = true;

        rigidbody.isKinematic = false;
        rigidbody.velocity = _velocity;
    }

    public void OnCollisionEnter(Collision _collision)
    {
        if (SoundSystem.Instance != null)
        {
            SoundSystem.Instance.PlayCollideSound(_collision.collider);
        }
    }
}

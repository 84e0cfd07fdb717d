/*
 * Every frame, sets the closed-state object's active flag to match mIsClosed, writing it only when
 * the two differ.
 */
using UnityEngine;

public class EpisodeDoor : MonoBehaviour
{
    public GameObject mClosed;
    
    public int mCurEpisode;
    public int mStarsNeed;
    
    public bool mIsClosed;
    
    public void Update()
    {
        if (mClosed != null && mClosed.active != mIsClosed)
        {
            mClosed.active = mIsClosed;
        }
    }
}

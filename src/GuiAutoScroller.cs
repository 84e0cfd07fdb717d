/*
 * Adds steady scrolling to the drag scroller. While not pressed, it moves the object mSpeed units
 * per second in world space. When Check has to clamp at a limit, it jumps to the opposite limit in
 * local space and waits mPauseTime seconds. A press cancels the pause, and no automatic movement
 * happens while pressed.
 */
using UnityEngine;
[AddComponentMenu("Gui/Auto Scroller")]

public class GuiAutoScroller : GuiScroller
{
	public enum ScrollDirection { VERTICAL, HORIZONTAL };

    public ScrollDirection mAutoScrollDirection = ScrollDirection.HORIZONTAL;
    
    public float mSpeed = 0.1f;
    public float mPauseTime = 3.0f;

    private bool mPause = false;

    private float mEndTime = 0.0f;

    public void Update()
    {
        if (mPressed)
        {
            mPause = false;
        }
        
        if (mPause && mEndTime > Time.time)
        {
            return;
        }
        
        if (!mPressed)
        {
            mPause = false;

			float currentY, currentX;
			currentY = transform.position.y;currentX = transform.position.x;
         
            if (mAutoScrollDirection == ScrollDirection.HORIZONTAL)
            {
                // As coded, HORIZONTAL moves along y and VERTICAL moves along x.
                currentY += mSpeed * Time.deltaTime;
            }
            else // VERTICAL
            {
                currentX += mSpeed * Time.deltaTime;
            }
           
            transform.position = new Vector3(currentX, currentY, transform.position.z);

            // Check returns false only when it had to clamp, meaning a limit was reached.
            if (!Check())
            {
                currentY = transform.localPosition.y; currentX = transform.localPosition.x;
                if (mAutoScrollDirection == ScrollDirection.HORIZONTAL)
                {
                	// Positive speed that hits mMaxY restarts from mMinY, and negative speed
                	// restarts from mMaxY. Only the scrolled axis is reset; the other axis keeps
                	// its clamped value.
                	if (mSpeed < 0)
                	{
                		currentY = mMaxY;
                	}
                	else
                	{
                		currentY = mMinY;
                	}
                }
                else
                {
                	if (mSpeed < 0)
                	{
                		currentX = mMaxX;
                	}
                	else
                	{
                		currentX = mMinX;
                	}
                }
                
                transform.localPosition = new Vector3(currentX, currentY, transform.localPosition.z);
                
                mPause = true;
                mEndTime = Time.time + mPauseTime;
            }
        }
    }
}

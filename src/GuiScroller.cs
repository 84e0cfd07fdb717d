/*
 * Drags its object with the mouse inside OnGUI. MouseDown records the press point and the starting
 * position. MouseDrag offsets that start by the pointer's travel as a fraction of screen size.
 * MouseUp ends the drag. Check clamps the local x and y of each enabled axis to its limits and
 * returns false whenever it clamped; subclasses share it.
 */
using UnityEngine;
[AddComponentMenu("Gui/Scroller by Mouse")]

public class GuiScroller : MonoBehaviour
{
    public bool mYScroll = true;
    public bool mXScroll = false;

    public float mMaxY;
    public float mMaxX;

    public float mMinY;
    public float mMinX;

	private Vector3 mInitialPos;
	
	/// <summary>
	/// Protected so subclasses can tell whether a drag is in progress.
	/// </summary>
	protected bool mPressed = false;
	private Vector3 mPressPosition;

    public void Start()
    {
        mInitialPos = transform.position;
    }

    public void OnGUI()
    {
        if (Event.current.type == EventType.MouseDown)
        {
            mPressed = true;
            mPressPosition = Input.mousePosition;
            mInitialPos = transform.position;
        }
        if (Event.current.type == EventType.MouseDrag && mPressed)
        {
         	float currentDir;
         	
         	float currentY = mInitialPos.y;
         	float currentX = mInitialPos.x;
         	if (mYScroll)
         	{
         		// Vertical motion is inverted. Pressing at y 100 and dragging to 400 on a 600 px
         		// screen gives -0.5, which lowers y by half a unit. Horizontal motion follows the
         		// pointer.
         		currentDir = mPressPosition.y - Input.mousePosition.y;
				currentDir /= Screen.height;
				
				currentY += currentDir;
         	}
         	if (mXScroll)
         	{
         		currentDir = mPressPosition.x - Input.mousePosition.x;
				currentDir /= Screen.width;
				
				currentX -= currentDir;
         	}
         	     	
			transform.position = new Vector3(currentX, currentY, mInitialPos.z);
			
			Check();
        }
        if (Event.current.type == EventType.MouseUp)
        {
            mPressed = false;
            mInitialPos = transform.position;
        }
    }
    
    protected bool Check()
    {
       	float currentX, currentY;
       	bool hasChanges;
       	
   		// Limits are compared against the local position, so they are in the parent's space even
   		// though dragging moves the world position.
   		currentX = transform.localPosition.x;
   		currentY = transform.localPosition.y;
   		hasChanges = false;
		
   		if (mXScroll)
   		{
        	if (currentX > mMaxX)
        	{
        		currentX = mMaxX;
        		hasChanges = true;
        	}
        	if (currentX < mMinX)
        	{
        		currentX = mMinX;
        		hasChanges = true;
        	}
        }
        
        if (mYScroll)
        {
        	if (currentY > mMaxY)
        	{
        		currentY = mMaxY;
        		hasChanges = true;
        	}
        	if (currentY < mMinY)
        	{
        		currentY = mMinY;	
        		hasChanges = true;
        	}
        }
        
        if (hasChanges)
        {
        	transform.localPosition = new Vector3(currentX, currentY, transform.localPosition.z);
        	return false;
        }
        
        return true;
    }
}

/*
 * Plays a sprite-sheet animation in immediate-mode GUI. SetTexture resets playback to the first
 * cell and sizes each cell from the texture. Update then steps cell by cell and row by row at
 * mFramesPerSecond. Draw renders the current cell's UV rectangle. Until SetTexture supplies a
 * texture, Update does nothing and Draw shows only a debug box.
 */
using UnityEngine;

[System.Serializable]
public class GuiAnimation
{
    public int mRows = 1;
    public int mCells = 1;
    public int mFramesPerSecond = 1;

    public bool mOneShot = false;
    public bool mDrawDebug = true;
    public Material mMaterial;

	private Texture mTexture;

	private int mCurCell = 0; // x
	private int mCurRow = 0; // y

	private Rect mCurRect;

	private float mCellWidth = 0.0f;
	private float mRowHeight = 0.0f;

	private float mLastUpdate = 0.0f;
	private float mTimeToSwitch = 0.0f;
	
	public void SetTexture(Texture _texture)
	{
		mCurCell = 0;
		mCurRow = 0;
		mLastUpdate = Time.time;	
		mTexture = _texture;
		// The integer frame rate becomes seconds per frame; for example, 8 fps gives 0.125 s.
		mTimeToSwitch = 1.0f / mFramesPerSecond;
		if (_texture == null)
		{
			return;
		}
		mRowHeight = (float)_texture.height / mRows;
		mCellWidth = (float)_texture.width / mCells;

		CalcCurRect();
	}

	public void Update()
	{
		if (mCells == 1 && mRows == 1)
		{
			return;
		}

		if (mTexture == null)
		{
			return;
		}

		if (Time.time - mLastUpdate >= mTimeToSwitch)
		{
			mCurCell++;
			if (mCurCell >= mCells)
			{
                // In one-shot mode the final cell of the last row holds instead of wrapping;
                // otherwise playback wraps from the last row back to row 0.
                if (!mOneShot || mCurRow+1 < mRows)
                {
				    mCurCell = 0;
				    mCurRow++;
				    if (mCurRow >= mRows)
				    {
					    mCurRow = 0;
				    }
                }
                else
                {
                    mCurCell = mCells-1;
                }
			}
			mLastUpdate = Time.time;
			CalcCurRect();
		}
	}

	public void Draw(Rect _screenRect)
	{
		if (mTexture == null)
		{
			if (mDrawDebug)
			{
				GUI.Box(_screenRect, GUIContent.none);
			}
		}
        else if ((mCells == 1 && mRows == 1) && mMaterial == null)
		{
			GUI.DrawTexture(_screenRect, mTexture);
		}
		else
		{
			if (mMaterial == null)
			{
				GUI.DrawTextureWithTexCoords(_screenRect, mTexture, mCurRect);		
			}
			else
			{
				Graphics.DrawTexture(_screenRect, mTexture, mCurRect, 0,0,0,0, mMaterial);
			}
		}
	}

	private void CalcCurRect()
	{
		// UV origin is bottom-left, so row 0 is the top strip; with 4 rows it starts at v = 3/4
		// and spans 1/4 of the height.
		mCurRect = new Rect(
			mCellWidth * mCurCell / mTexture.width,
			((mRows - mCurRow - 1) * mRowHeight) / mTexture.height,
			mCellWidth / mTexture.width,
			mRowHeight / mTexture.height
		);
	}
}

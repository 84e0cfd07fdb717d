/*
 * Stretches and orients this object as a textured beam from a start point to a target point, both
 * shifted by mOffset, and scrolls its texture over time. SetStartPos and SetTargetPos each rebuild
 * the beam through InitEffect, which tiles the texture by length and tints it between two colors
 * by length relative to the maximum from SetData.
 */
using UnityEngine;

public class DragEffect : MonoBehaviour
{
    public string mTextureName = "_MainTex";
    public Vector3 mOffset;
    public Vector2 mUVAnimationRate;
    public float mTileSize = 1.0f;
    public Color mColorMin = Color.blue;
    public Color mColorMax = Color.red;
    
    float mMaxDistance = 0.0f;
    float mCurDistance = 0.0f;

    Vector3 mStartPos = Vector3.zero;
    Vector3 mTargetPos = Vector3.zero;
    Vector2 mUVOffset = Vector2.zero;

    public void Awake()
    {
    }

    public void Update()
    {
        // Animate the UVs.
        mUVOffset = mUVOffset + (mUVAnimationRate * (mCurDistance / mMaxDistance) * Time.deltaTime);
        renderer.material.SetTextureOffset( mTextureName, mUVOffset );
    }

    public void SetData(float _maxDistance)
    {
        mMaxDistance = _maxDistance;
    }

    public void SetTargetPos(Vector3 _targetPos)
    {
        mTargetPos = _targetPos;
        mTargetPos += mOffset;

        // The local X axis points from the target back toward the start, and X scale is set to
        // their distance.
        transform.right = -(mTargetPos - mStartPos).normalized;
        Vector3 scale = transform.localScale;
        scale.x = (mTargetPos - mStartPos).magnitude;
        transform.localScale = scale;

        InitEffect();
    }

    public void SetStartPos(Vector3 _startPos)
    {
        mStartPos = _startPos;
        mStartPos += mOffset;
        renderer.transform.position = mStartPos;

        InitEffect();
    }

    void InitEffect()
    {
        mCurDistance = (mTargetPos - mStartPos).magnitude;

        // One tile per mTileSize units: a length of 5 with a tile size of 2 repeats the texture
        // 2.5 times.
        renderer.material.SetTextureScale(mTextureName, new Vector2(mCurDistance / mTileSize, 1f));

        Color color = Color.Lerp(mColorMin, mColorMax, mCurDistance / mMaxDistance);
        renderer.material.color = color;
    }
}

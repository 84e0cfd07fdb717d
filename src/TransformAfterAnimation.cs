/*
 * Forces a uniform local scale in every LateUpdate, after animation has written the transform for
 * that frame.
 */
using UnityEngine;

public class TransformAfterAnimation : MonoBehaviour
{
	public float mScale = 1.0f;

	private void LateUpdate()
	{
		transform.localScale = new Vector3(mScale, mScale, mScale);
	}
}

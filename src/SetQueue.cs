/*
 * Shifts this renderer's material render queue by m_Queue once at start, then removes itself.
 */
using UnityEngine;

public class SetQueue : MonoBehaviour
{
	public int m_Queue;
	
	void Start ()
	{
		renderer.material.renderQueue += m_Queue;
		Destroy(this);
	}
}

using UnityEngine;

public class SelfDestructTimer : MonoBehaviour
{
	public float m_TimeToDie = 1.0f;
	
	// Use this for initialization
	void Start ()
	{
		// Destroys the whole GameObject m_TimeToDie seconds after Start.
		Destroy( gameObject, m_TimeToDie );
	}
}

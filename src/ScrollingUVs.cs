/*
 * Slides a material's texture offset by uvAnimationRate per second. The offset keeps accumulating
 * while the renderer is hidden, but is applied only while it is shown.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour {
	
	public int materialIndex = 0;
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	
	Vector2 uvOffset = Vector2.zero;
	
	void LateUpdate() 
	{
		uvOffset += ( uvAnimationRate * Time.deltaTime );
		if(renderer.enabled)
		{
			renderer.materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
		}
}
}

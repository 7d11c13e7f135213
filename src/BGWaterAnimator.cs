/*
 * Cycles the renderer's main texture through AnimationTextures. A fractional index advances by
 * Speed on each fixed step, so each texture shows for about 1/Speed steps.
 */
using UnityEngine;

public class BGWaterAnimator : MonoBehaviour 
{
	public Texture[] AnimationTextures;
	public float Speed = 0.6f;

	private float curentIndex;
	private Material material;
	private int textureNameID;
	// Use this for initialization
	void Start () 
	{
		if(AnimationTextures.Length <= 0)
		{
			Destroy(this);
			return;
		}

		textureNameID = Shader.PropertyToID("_MainTex");
		Renderer r = gameObject.GetComponent<Renderer>();
		material = r.material;
	}
	
	void FixedUpdate () 
	{
		curentIndex += Speed;

		// The index resets to 0 instead of wrapping, so any overshoot past the last texture is
		// dropped.
		if(curentIndex >= AnimationTextures.Length)
		{
			curentIndex = 0;
		}

		material.SetTexture(textureNameID, AnimationTextures[(int)(curentIndex)]);
	}
}

/*
 * Scrolls the texture offset of each listed material while playing, adding its per-second speed
 * every frame. In edit mode it resets each material's offset and the stored offset to zero.
 */
using UnityEngine;

[System.Serializable]
public class BobbingUVAnimation
{
	public Material m_Material;
	
	public string m_TextureName;

	public float m_SpeedX;
	public float m_SpeedY;

	public Vector2 m_vCurrentOffset = new Vector2(0,0);
}

[ExecuteInEditMode]
public class MaterialAnimator : MonoBehaviour 
{
	public BobbingUVAnimation[] m_UVAnimations;

	void Start () 
	{
	}
	
	void Update () 
	{
		if (Application.isPlaying)
		{
			foreach (BobbingUVAnimation anim in m_UVAnimations)
			{
				if (anim.m_Material != null)
				{
					anim.m_vCurrentOffset += new Vector2(Time.deltaTime * anim.m_SpeedX, Time.deltaTime * anim.m_SpeedY);
					
					// Wrapping by 64 keeps the stored offset bounded. For example, an x of 64.3
					// becomes 0.3, and -64.3 becomes -0.3.
					if (Mathf.Abs(anim.m_vCurrentOffset.x) > 64)
					{
						anim.m_vCurrentOffset.x -= Mathf.Sign(anim.m_vCurrentOffset.x) * 64;
					}
					
					if (Mathf.Abs(anim.m_vCurrentOffset.y) > 64)
					{
						anim.m_vCurrentOffset.y -= Mathf.Sign(anim.m_vCurrentOffset.y) * 64;
					}
					
					anim.m_Material.SetTextureOffset(anim.m_TextureName, anim.m_vCurrentOffset);
				}
			}
		}
		else
		{
			foreach (BobbingUVAnimation anim in m_UVAnimations)
			{
				if (anim.m_Material != null)
				{
					anim.m_Material.SetTextureOffset(anim.m_TextureName, Vector2.zero);
				}
				
				// Runs even when the material is null.
				anim.m_vCurrentOffset.Set(0,0);
			}
		}
	}
}

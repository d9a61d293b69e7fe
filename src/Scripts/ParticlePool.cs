/*
 * Keeps a fixed ring of m_Size pre-instantiated, inactive copies of m_Source and reuses them
 * round-robin. Init must run before Spawn; it allocates the arrays and, when a source is set,
 * fills them and caches each copy's ParticleEmitter. Spawn activates the next slot, places it,
 * clears leftover particles, restarts an animation and advances the index. Once every copy is in
 * use, Spawn overwrites the oldest one. Reset deactivates and unparents every copy.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ParticlePool
{	
	public GameObject 			m_Source;
	public int					m_Size = 8;
	
	private GameObject[]		m_InstanceArray = null;
	private ParticleEmitter[]	m_EmitterArray	=  null;
	
	private int					 m_NextIndex = 0;

	public void Init()
	{
		m_InstanceArray = new GameObject[m_Size];
		m_EmitterArray = new ParticleEmitter[m_Size];
		
		if 	(m_Source == null)
		{
			return;
		}	
		
		for (int i = 0; i < m_InstanceArray.Length; ++i)
		{
			// The quaternion (0,0,0,1) is the identity rotation.
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(m_Source, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f,1.0f));
			
			go.active = false;
			
			ParticleEmitter pm = go.GetComponent<ParticleEmitter>();
			m_EmitterArray[i] = pm;	
			
			m_InstanceArray[i] = go;
		}	
	}
	
	// reset all to free
	public void Reset()
	{
		for (int i = 0; i < m_InstanceArray.Length; ++i)
		{
			GameObject go = m_InstanceArray[i];
			if (go == null)
			{
				continue;
			}
			go.transform.parent = null;
			go.active = false;
		}	
	}
	
	public void Spawn(Vector3 localPosition, string _sAnimName)
	{
		// Covers a pool on which Init has not run and a pool with m_Size 0.
		if (m_InstanceArray == null || m_InstanceArray.Length == 0)
		{
			return;
		}
		
		// setup
		GameObject newGO = m_InstanceArray[m_NextIndex];
		
		if (newGO == null)
		{
			// Slots are null when m_Source was missing at Init.
			return;
		}
		
		newGO.active = true;
		
		newGO.transform.position = localPosition;
		// The forward axis faces -z, and the up axis points from the spawn position toward the
		// origin.
		newGO.transform.rotation = Quaternion.LookRotation(Vector3.back, (-localPosition).normalized );
		
		ParticleEmitter pemitter = m_EmitterArray[m_NextIndex];
		if 	(pemitter != null)
		{
			pemitter.ClearParticles();
		}
		
		AnimUtil.StopAndPlay(newGO, _sAnimName);
		
		++m_NextIndex;
		
		// With m_Size 8, the spawn after slot 7 reuses slot 0.
		if (m_NextIndex >= m_InstanceArray.Length)
		{
			m_NextIndex = 0;
		}
	}
}

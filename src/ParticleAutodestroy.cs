/*
 * Destroys its GameObject once the attached ParticleSystem is no longer alive, checked every
 * LateUpdate, then invokes the optional OnDestroy callback.
 */
using UnityEngine;
using System;

public class ParticleAutodestroy : MonoBehaviour 
{
	private ParticleSystem _system;
	
	private ParticleSystem system
	{
		get
		{
			if (_system == null)
			{
				_system = gameObject.GetComponent<ParticleSystem>();
			}
			
			return _system;
		}
	}

    public Action OnDestroy;
	
	void LateUpdate()
	{
		if (system.IsAlive())
		{
			return;	
		}
		
		Destroy(gameObject);
        if (OnDestroy != null)
        {
            OnDestroy();
        }
	}
}

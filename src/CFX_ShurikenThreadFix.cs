using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour {
	private ParticleSystem[] systems;
	
	// Stop and clear all child ParticleSystems, then restart them after one frame.
	void OnEnable () {
		// Gathered again on each enable; the result also includes a ParticleSystem on this object
		// itself.
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem system in systems) {
			system.Stop(true);
			system.Clear(true);
		}
		
		StartCoroutine("WaitFrame");
	}
	
	// Wait a frame then activate the ParticleSystems again
	IEnumerator WaitFrame () {
		yield return null;
		foreach(ParticleSystem system in systems) {
			system.Play(true);
		}
	}
}

/*
 * Makes this particle system simulate in the segment creator's transform space.
 */
using UnityEngine;

public class ParticlesCustomSpace : MonoBehaviour {

	void Start () {
        ParticleSystem.MainModule newMain = GetComponent<ParticleSystem>().main;
        newMain.customSimulationSpace = SegmentsCreator.instance.transform;
	}
}

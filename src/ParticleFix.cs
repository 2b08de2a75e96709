using UnityEngine;

public class ParticleFix : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    void Awake()
    {
        // Without the includeInactive argument, particle systems on inactive children are not
        // found and keep their own limit.
        var particleSystems = this.gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in particleSystems)
        {
            // Each system found can have at most one live particle.
            ps.maxParticles = 1;
        }
    }
}

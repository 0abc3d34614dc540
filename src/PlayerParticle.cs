/*
 * Sets a particle system's sorting layer and order at Start so it draws with the player. When
 * IsSystemTime is set, Awake turns on CEMBase's system time stamp, and the particle system is
 * advanced by hand with each delta passed to UpdateSystemTime.
 */
using UnityEngine;


public class PlayerParticle : CEMBase {
    public int LayerOrder;
    public bool IsSystemTime;
    public string LayerName = "Player";
    private ParticleSystem _pSystem;
	protected override void Awake () {
        base.Awake();
        if (IsSystemTime)
            StartSystemTimeStamp();

        _pSystem = GetComponent<ParticleSystem>();
        
	}
    protected override void Start()
    {
        base.Start();
        ParticleSystemRenderer pr = GetComponent<ParticleSystemRenderer>();
        pr.sortingLayerName = LayerName;
        pr.sortingOrder = LayerOrder;
    }

    protected override void UpdateSystemTime(float deltaTime)
    {
        if (IsSystemTime){
            // Advances this system only, without children and without a restart, by the given
            // delta.
            _pSystem.Simulate(deltaTime, false, false);
        }
    }
}

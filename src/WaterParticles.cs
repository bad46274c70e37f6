/*
 * Tracks where a particle system's particles hit this object: each collision callback averages the
 * intersection points into HitLocation and stores their count in HitCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterParticles : MonoBehaviour {

    List<ParticleCollisionEvent> _CollisionEvents = new List<ParticleCollisionEvent>();
    
    ParticleSystem _ParticleSystem;
    Vector3 _averageHitLocation;
    int _hitCount;
    
    public Vector3 HitLocation{
        get {
            return _averageHitLocation;
        }
    }
    
    public int HitCount{
        get {
            return _hitCount;
        }
    }
    
    void Update()
    {
        // HitCount drops by one per frame, so it reaches zero that many frames after collisions
        // stop.
        if (_hitCount > 0)
            _hitCount --;
    }
    
    void OnParticleCollision(GameObject other)
    {                        
        _ParticleSystem = other.GetComponent<ParticleSystem>();
        _hitCount = _ParticleSystem.GetCollisionEvents(this.gameObject, _CollisionEvents);
        
        Vector3 newAvg = Vector3.zero;
        
        for (var i = 0; i < _hitCount; i++ )
        {
            newAvg += _CollisionEvents[i].intersection;
        }
        
        _averageHitLocation = newAvg / _hitCount;
    }
}

/*
 * When the car's rigidbody enters this trigger, starts the car's barrel roll, then passes every
 * entering collider on to the base trigger handling.
 */
using UnityEngine;

public class BarrelRollCollider : TriggerCollider
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void OnTriggerEnter( Collider c )
    {
        if( c.attachedRigidbody == Car.comp.rigidbody )
        {
            Car.comp.StartBarrelRolling();
        }
        
        base.OnTriggerEnter( c );
    }
}

/*
 * Relays hits to subscribers. The GotHit overloads forward either a damage value with a point or a
 * bullet to the matching callback, and a trigger contact with another ReceiveHit object applies
 * damage to both.
 */
using UnityEngine;

public class ReceiveHit : MonoBehaviour {

    // the callbacks

    public System.Action<int, Vector3> EvntHitReceivedEnemy;
    public System.Action<BulletObject> EvntHitReceivedBullet;

    public int damageOnCollision = 60;

    public bool allowCollisionsWithPlayer = true;
    public bool receiveDamageOnCollisionWithPlayer = true;

    public void GotHit(int _valueHit, Vector3 hitpoint)
    {
        if (EvntHitReceivedEnemy != null)
        {
            EvntHitReceivedEnemy(_valueHit, hitpoint);
        }
    }

    public void GotHit(BulletObject thebullet)
    {
        if (EvntHitReceivedBullet != null)
        {
            EvntHitReceivedBullet(thebullet);
        }
    }

    // both objects receive damage when they collide

    void OnTriggerEnter(Collider other)
    {
        ReceiveHit otherHit = other.GetComponent<ReceiveHit>();

        // Only the other object's flags are checked, and both sides receive this object's
        // damageOnCollision with Vector3.zero as the hit point.
        if (otherHit != null && otherHit.allowCollisionsWithPlayer && otherHit.receiveDamageOnCollisionWithPlayer)
        {
            otherHit.GotHit(damageOnCollision, Vector3.zero);
            GotHit(damageOnCollision, Vector3.zero);
        }
    }
}

/*
 * Fires rounds of bullets for one shooter through the global BulletRootManager. A caller first
 * sets the shooting points and bullet speed with a SetShootValues overload. ShootProcess then
 * enables shooting and uses TimerManager to schedule shotsPerRound calls to Shoot, spaced
 * fireInterval apart. Each Shoot fires from the points its bulletType needs and raises
 * E_EvntPrimaryShootFired; after the last shot of the round it clears _enabledShot and raises
 * E_EvntPrimaryShootCompleted. DisableShoot, or the end of a round, makes remaining scheduled
 * calls return without firing.
 */
using UnityEngine;

public class PrimaryShoot : MonoBehaviour {

    // bullet type fired by this shooter

    public _BulletTypes bulletType;

    public bool aimToTarget;

    // bullet manager

    [HideInInspector]
    public BulletRootManager bulletManager;

    /// <summary>
    /// _enabledShot is true while a round is in progress; _shots counts the Shoot calls that fired
    /// in the current round.
    /// </summary>
    private bool _enabledShot;
    private int _shots;

    private float fireIntervalInitial;
    private float shootMovementSpeed;

    // shooting points

    private Transform shootingPoint1;
    private Transform shootingPoint2;
    private Transform shootingPoint3;
    private Transform shootingPoint4;

    /// <summary>
    /// Inspector values of shotsPerRound and fireInterval captured in Start, which most
    /// SetShootValues overloads restore; before Start both are 0, so those overloads would set
    /// shotsPerRound and fireInterval to 0.
    /// </summary>
    private int initialShotsPerRound;

    // the callbacks

    public System.Action E_EvntPrimaryShootCompleted;
    public System.Action E_EvntPrimaryShootFired;

    // the public variables

    public int totalShotsToFire = 3;
    public int shotsPerRound = 1;
    public float fireInterval = 0.4f;
    public float angleBullets = 5f;

    /// <summary>
    /// True when no round is running, the inverse of _enabledShot.
    /// </summary>
    public bool CanShoot()
    {
        return !_enabledShot;
    }

    public void EnableShoot(bool _value)
    {
        _enabledShot = _value;
    }

    public float GetInitialFireRate()
    {
        return fireIntervalInitial;
    }

    public void RestoreInitialFireRate()
    {
        fireInterval = fireIntervalInitial;
    }

    void Awake()
    {
        // RootGameManager.instance must exist before this Awake runs.
        bulletManager = RootGameManager.instance.bulletManagerGlobal;
    }

    void Start()
    {
        initialShotsPerRound = shotsPerRound;
        fireIntervalInitial = fireInterval;
    }

    void OnDestroy()
    {
        bulletManager = null;
    }

    // set the shooting points and speed

    public void SetShootValues(Transform _shootingPoint, Transform _shootingPoint2, int _shotsPerRound, float bulletspeed)
    {
        // The only overload that takes a custom count per round; every other overload resets it to
        // initialShotsPerRound.
        shotsPerRound = _shotsPerRound;

        shootingPoint1 = _shootingPoint;
        shootingPoint2 = _shootingPoint2;
        shootingPoint3 = null;
        shootingPoint4 = null;

        shootMovementSpeed = bulletspeed;
        fireInterval = fireIntervalInitial;
    }

    public void SetShootValues(Transform _shootingPoint, float bulletspeed)
    {
        shotsPerRound = initialShotsPerRound;

        shootingPoint1 = _shootingPoint;
        shootingPoint2 = null;
        shootingPoint3 = null;
        shootingPoint4 = null;

        shootMovementSpeed = bulletspeed;
        fireInterval = fireIntervalInitial;
    }

    public void SetShootValues(Transform _shootingPoint, Transform _shootingPoint2, float bulletspeed)
    {
        shotsPerRound = initialShotsPerRound;

        shootingPoint1 = _shootingPoint;
        shootingPoint2 = _shootingPoint2;
        shootingPoint3 = null;
        shootingPoint4 = null;

        shootMovementSpeed = bulletspeed;
        fireInterval = fireIntervalInitial;
    }

    public void SetShootValues(Transform _shootingPoint, Transform _shootingPoint2, float bulletspeed, float intervalBullets)
    {
        shotsPerRound = initialShotsPerRound;

        shootingPoint1 = _shootingPoint;
        shootingPoint2 = _shootingPoint2;
        shootingPoint3 = null;
        shootingPoint4 = null;

        shootMovementSpeed = bulletspeed;
        // Keeps the given interval instead of restoring fireIntervalInitial; it stays in effect
        // until another overload or RestoreInitialFireRate runs.
        fireInterval = intervalBullets;
    }

    public void SetShootValues(Transform _shootingPoint, Transform _shootingPoint2, Transform _shootingPoint3, float bulletspeed)
    {
        shotsPerRound = initialShotsPerRound;

        shootingPoint1 = _shootingPoint;
        shootingPoint2 = _shootingPoint2;
        shootingPoint3 = _shootingPoint3;
        shootingPoint4 = null;

        shootMovementSpeed = bulletspeed;
        fireInterval = fireIntervalInitial;
    }

    public void SetShootValues(Transform _shootingPoint, Transform _shootingPoint2, Transform _shootingPoint3, Transform _shootingPoint4, float bulletspeed)
    {
        shotsPerRound = initialShotsPerRound;

        shootingPoint1 = _shootingPoint;
        shootingPoint2 = _shootingPoint2;
        shootingPoint3 = _shootingPoint3;
        shootingPoint4 = _shootingPoint4;

        shootMovementSpeed = bulletspeed;
        fireInterval = fireIntervalInitial;
    }

    /// <summary>
    /// Ends the round at once; Shoot calls that are already scheduled return without firing while
    /// shooting stays disabled.
    /// </summary>
    public void DisableShoot()
    {
        _enabledShot = false;
        _shots = 0;
    }

    // fire a round only if shooting is already enabled

    public void ShootProcessOnDemand()
    {
        // Adds shots only to a round already running; calls scheduled from both methods share
        // _shots, so the round ends after shotsPerRound fired calls in total and later ones return
        // early.
        if (_enabledShot)
        {
            for (int i = 0; i < shotsPerRound; i++)
            {
                TimerManager.StartTimer(fireInterval * i, Shoot);
            }
        }
    }

    // enable shooting and fire a round

    public void ShootProcess()
    {
        _enabledShot = true;

        for (int i = 0; i < shotsPerRound; i++)
        {
            // Example: shotsPerRound 3 and fireInterval 0.4 schedule Shoot at 0, 0.4 and 0.8
            // seconds.
            TimerManager.StartTimer(fireInterval * i, Shoot);
        }
    }

    private void FireFrom(Transform shootingPoint)
    {
        bulletManager.ShootBullet(shootMovementSpeed, aimToTarget, angleBullets, shootingPoint, bulletType);
    }

    private void Shoot()
    {
        if (!_enabledShot)
            return;

        _shots++;

        switch (bulletType)
        {
            // Fires from points 1 and 2, and adds points 3 and 4 only when both are set.
            case _BulletTypes._showerBulletHell:

                FireFrom(shootingPoint1);
                FireFrom(shootingPoint2);

                if (shootingPoint3 != null && shootingPoint4 != null)
                {
                    FireFrom(shootingPoint3);
                    FireFrom(shootingPoint4);
                }

                break;
            // Fires from all four points, so all four must be set, as with the four-point
            // overload.
            case _BulletTypes._3wayManta:

                FireFrom(shootingPoint1);
                FireFrom(shootingPoint2);
                FireFrom(shootingPoint3);
                FireFrom(shootingPoint4);

                break;
            // Needs points 1 and 2 to be set.
            case _BulletTypes._slideBullet:

                FireFrom(shootingPoint1);
                FireFrom(shootingPoint2);

                break;
            // Other types fire from point 1 plus whichever of points 2 to 4 are set.
            default:

                FireFrom(shootingPoint1);

                if (shootingPoint2 != null)
                    FireFrom(shootingPoint2);

                if (shootingPoint3 != null)
                    FireFrom(shootingPoint3);

                if (shootingPoint4 != null)
                    FireFrom(shootingPoint4);

                break;
        }

        // Raised after every fired shot, before the round-complete check.
        if (E_EvntPrimaryShootFired != null)
        {
            E_EvntPrimaryShootFired();
        }

        // round completed

        if (_shots == shotsPerRound)
        {
            // Clearing the flag and counter ends the round, so CanShoot is already true when
            // E_EvntPrimaryShootCompleted runs.
            _enabledShot = false;
            _shots = 0;

            if (E_EvntPrimaryShootCompleted != null)
            {
                E_EvntPrimaryShootCompleted();
            }
        }
    }
}

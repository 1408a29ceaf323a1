using UnityEngine;

public class Health : MonoBehaviour
{
    /// <summary>
    /// Current health. The public health field is the maximum set in the inspector.
    /// </summary>
    private int _health;
    public int health = 100;

    // if the object dies int our use delegate callback
    public delegate void EvntNoHealth();
    public EvntNoHealthWithObject E_EvntNoHealthWithObject;

    public delegate void EvntNoHealthWithObject(Health obj);
    public EvntNoHealth E_EvntNoHealth;

    private bool isDead;

    void Awake(){

        // Copied in Awake, so inspector edits made after Awake reach _health only through
        // RestoreHealth.
        _health = health;
    }

    // removing the delegate when the object is destroyed
    void OnDestroy()
    {
        E_EvntNoHealth = null;
        E_EvntNoHealthWithObject = null;
    }

    /// <summary>
    /// Plain assignment, so this replaces any callback set earlier.
    /// </summary>
    public void setDelegateNoHealth(EvntNoHealth newcallback)
    {
        E_EvntNoHealth = newcallback;
    }

    public void setDelegateNoHealthWithObject(EvntNoHealthWithObject newcallback)
    {
        E_EvntNoHealthWithObject = newcallback;
    }

    public int GetHealth()
    {
        return _health;
    }

    public int GetMaxHealth()
    {
        return health;
    }

    public void RestoreHealth()
    {
        isDead = false;
        _health = health;
    }

    // remove life
    public void RemoveHealth(int _value)
    {
        _health -= _value;

        // isDead makes the callbacks fire once per death until RestoreHealth clears it. A negative
        // value adds health.
        if(_health <= 0 && !isDead){

            isDead = true;

            _health = 0;

            // invoke the delegate
            if(E_EvntNoHealth != null){

                E_EvntNoHealth();
            }

            if(E_EvntNoHealthWithObject != null){

                E_EvntNoHealthWithObject(this);
            }
        }
    }

    // add health to 100 - this method is for power ups
    public void AddHealthLimitedTo100(int _value)
    {
        _health += _value;

        // The cap is fixed at 100, independent of the health field.
        if(_health > 100){

            _health = 100;
        }
    }

    // this method is to set and save new health values
    public void SetNewHealthValues(int _value)
    {
        // Not clamped, and it leaves isDead unchanged.
        _health = _value;
    }
}

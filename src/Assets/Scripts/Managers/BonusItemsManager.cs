/*
 * Picks which bonus item appears each time WaveManager reports a spawn point, and shows it
 * delayOnAppear seconds later. Weapon items, alternating between change and increase, are
 * guaranteed on a level's first spawn, after every three random items, and on the last item of the
 * level. Other items are drawn at random, with the extra life limited to once per window of level
 * resets. ResetPowerUpsForNextLevel must be called between levels to restart these counters.
 */
using UnityEngine;

public class BonusItemsManager : MonoBehaviour {

    public ItemBonus itemWeaponIncrease;
    public ItemBonus itemWeaponFastFire;
    public ItemBonus itemWeaponSlowFire;
    public ItemBonus itemShield;
    public ItemBonus itemChangeWeapon;
    public ItemBonus itemDoubleScore;
    public ItemBonus itemMegaBomb;
    public ItemBonus itemRestoreHealth;
    public ItemBonus itemExtraLife;

    /// <summary>
    /// Passed as the timer value to every spawned item; double score gets twice this, 20 by
    /// default.
    /// </summary>
    float bonusTimer = 10;

    WaveManager waveManager;

    bool extraLifeAppeared = false;
    /// <summary>
    /// Counts level resets; every third reset allows the extra life again.
    /// </summary>
    int levelsPlayed = 0;
    int counterPowerUpCreated = 0;
    public float delayOnAppear = 0.3f;

    Vector3 spawnPosition = Vector3.zero;
    /// <summary>
    /// Stays -1 until the first spawn event of a level supplies the total, then counts down once
    /// per shown item.
    /// </summary>
    int totalPowerupsWithinLevel = -1;
    /// <summary>
    /// Number of random items between guaranteed weapon items.
    /// </summary>
    int counterPowerupWithWeapon = 3;
    bool switchBetweenWeapons = true;

    /// <summary>
    /// WaveManager must be on the same GameObject, because OnEnable subscribes to it.
    /// </summary>
    void Awake()
    {
        waveManager = GetComponent<WaveManager>();
    }

    void OnEnable()
    {
        waveManager.E_EvntSpawnItem += SpawnAndSetBonusType;
    }

    void OnDisable()
    {
        waveManager.E_EvntSpawnItem -= SpawnAndSetBonusType;
    }

    void OnDestroy()
    {
        itemWeaponIncrease = null;
        itemWeaponFastFire = null;
        itemWeaponSlowFire = null;
        itemShield = null;
        itemChangeWeapon = null;
        itemMegaBomb = null;
        itemRestoreHealth = null;
        itemDoubleScore = null;
        itemExtraLife = null;
        waveManager = null;
    }

    /// <summary>
    /// levelsPlayed goes 1, 2, then 3, which exceeds 2, so it resets to 0 and the extra life
    /// becomes allowed again. An extra life can therefore appear at most once per three resets.
    /// </summary>
    public void ResetPowerUpsForNextLevel()
    {
        levelsPlayed++;
        if (levelsPlayed > 2)
        {
            levelsPlayed = 0;
            extraLifeAppeared = false;
        }

        totalPowerupsWithinLevel = -1;
        counterPowerUpCreated = 0;
        switchBetweenWeapons = true;
    }

    /// <summary>
    /// Only the first event after a reset sets the level total, and later totals are ignored. The
    /// position travels through the timer to ShowBonusItem.
    /// </summary>
    void SpawnAndSetBonusType(Vector3 position, int totalPowerUps)
    {
        if (totalPowerupsWithinLevel == -1)
        {
            totalPowerupsWithinLevel = totalPowerUps;
        }
        TimerManager.StartTimer(delayOnAppear, ShowBonusItem, position);
    }

    /// <summary>
    /// Trace with a total of 8. Show 1 leaves 7 with the counter at 0, so a weapon item appears and
    /// the counter becomes 3. Shows 2 to 4 are random as the counter falls to 0. Show 5 is a weapon
    /// item, shows 6 and 7 are random, and show 8 brings the total to 0 and gives a weapon item.
    /// </summary>
    void ShowBonusItem(TimerCallBackData data)
    {
        spawnPosition = (Vector3)data.dataCallback[0];
        totalPowerupsWithinLevel--;
        int numberRandom = 0;
        int numberAccepted = 0;

        if (totalPowerupsWithinLevel == 0)
        {
            // The flag is toggled before use, so the first weapon item after a reset, where the
            // flag is true, is an increase-weapon item; the random default case toggles the same
            // flag.
            switchBetweenWeapons = !switchBetweenWeapons;
            if (switchBetweenWeapons)
            {
                itemChangeWeapon.SpawnItemOnPositionWithType(spawnPosition, BonusType.changeWeapon, bonusTimer);
            }
            else
            {
                itemWeaponIncrease.SpawnItemOnPositionWithType(spawnPosition, BonusType.increaseWeapon, bonusTimer);
            }
             
        }
        else if (counterPowerUpCreated == 0)
        {
            switchBetweenWeapons = !switchBetweenWeapons;
            if (switchBetweenWeapons)
            {
                itemChangeWeapon.SpawnItemOnPositionWithType(spawnPosition, BonusType.changeWeapon, bonusTimer);
            }
            else
            {
                itemWeaponIncrease.SpawnItemOnPositionWithType(spawnPosition, BonusType.increaseWeapon, bonusTimer);
            }
            counterPowerUpCreated = counterPowerupWithWeapon;
        }
        else
        {
            counterPowerUpCreated--;
            numberRandom = Random.Range(0, 12);
            // Random.Range with int bounds returns 0 to 11. Once the extra life has appeared, a 9
            // is redrawn; every other value is accepted on the first try.
            do
            {
                numberRandom = Random.Range(0, 12);
                if (numberRandom == 9 && !extraLifeAppeared)
                {
                    extraLifeAppeared = true;
                    numberAccepted = 1;
                }
                else if (numberRandom == 9 && extraLifeAppeared)
                {
                    numberAccepted = 0;
                }
                else
                {
                    numberAccepted = 1;
                }

            } while (numberAccepted == 0);
            // Values 1 to 9 map to fixed items. Values 0, 10 and 11 fall to the default, which
            // alternates double score and slow fire using the weapon toggle.
            switch (numberRandom)
            {
                case 1:
                    itemWeaponIncrease.SpawnItemOnPositionWithType(spawnPosition, BonusType.increaseWeapon, bonusTimer);
                    break;
                case 2:
                    itemShield.SpawnItemOnPositionWithType(spawnPosition, BonusType.addShield, bonusTimer);
                    break;
                case 3:
                    itemWeaponFastFire.SpawnItemOnPositionWithType(spawnPosition, BonusType.rapidFire, bonusTimer);
                    break;
                case 4:
                    itemWeaponSlowFire.SpawnItemOnPositionWithType(spawnPosition, BonusType.slowFire, bonusTimer);
                    break;
                case 5:
                    itemMegaBomb.SpawnItemOnPositionWithType(spawnPosition, BonusType.megaBomb, bonusTimer);
                    break;
                case 6:
                    itemChangeWeapon.SpawnItemOnPositionWithType(spawnPosition, BonusType.changeWeapon, bonusTimer);
                    break;
                case 7:
                    itemRestoreHealth.SpawnItemOnPositionWithType(spawnPosition, BonusType.restoreHealth, bonusTimer);
                    break;
                case 8:
                    itemDoubleScore.SpawnItemOnPositionWithType(spawnPosition, BonusType.doubleScore, bonusTimer * 2);
                    break;
                case 9:
                    itemExtraLife.SpawnItemOnPositionWithType(spawnPosition, BonusType.extraLife, bonusTimer);
                    break;
                default:
                    switchBetweenWeapons = !switchBetweenWeapons;
                    if (switchBetweenWeapons)
                    {
                        itemDoubleScore.SpawnItemOnPositionWithType(spawnPosition, BonusType.doubleScore, bonusTimer * 2);
                    }
                    else
                    {
                        itemWeaponSlowFire.SpawnItemOnPositionWithType(spawnPosition, BonusType.slowFire, bonusTimer);
                    } 
                    break;
            }
        }
    }
}

/*
 * Holds the game's audio clips as inspector fields and exposes them through the static instance,
 * which scripts such as MegaBomb read to pick a clip for SoundManager.PlaySound. Awake registers
 * each of the 20 sound-effect clips with SoundManager, each with its own value. The menu and level
 * music clips and musicVolume are stored but not registered here. OnDestroy clears every clip
 * field.
 */
using UnityEngine;

public class SoundsGame : MonoBehaviour {

    /// <summary>
    /// Audios for the game
    /// </summary>

    public AudioClip soundEnemyDead;
    public AudioClip soundEnemyShoot1;
    public AudioClip soundEnemyShoot2;
    public AudioClip soundEnemyShoot3;
    public AudioClip soundEnemyMachineGun;

    public AudioClip soundEnemyHitOrganic1;
    public AudioClip soundEnemyHitOrganic2;
    public AudioClip soundEnemyHitMetallic;
    public AudioClip soundEnemyHitFieldForce;

    public AudioClip soundExplosionEnemyBoss;      // this is when a big boss dies

    public AudioClip soundEnemyCreated;
    public AudioClip soundWaveCreated;

    public AudioClip soundPlayerHit;
    public AudioClip soundDeadPlayer;

    public AudioClip soundPickUpObject;           // pick up a power up  
    public AudioClip soundMegaBombPlayer;         // mega bomb player..

    public AudioClip soundPlayerFire;             // player shooting fire
    public AudioClip soundPlayerFire3Way;         // player shooting fire
    public AudioClip soundPlayerMissile;          // player shooting missile
    public AudioClip soundExplosionPlayerMissile; // expl. missile
    public AudioClip menuMusic;

    // game music level
    public AudioClip gameMusic1;
    public AudioClip gameMusic2;
    public AudioClip gameMusic3;
    public AudioClip gameMusicBoss;

    // the volume of music
    public float musicVolume = 0.6f;

    // global instance variable
    public static SoundsGame instance = null;

	/// <summary>
	/// Sets instance before registering, so other scripts can reach it once this Awake has run;
	/// SoundManager.instance must already exist, since every LoadSound call goes through it.
	/// </summary>
	void Awake () {

        instance = this;
       
        // setup variables

        SoundManager.instance.LoadSound(soundEnemyDead, 0.9f);
        SoundManager.instance.LoadSound(soundEnemyShoot1, 0.5f);
        SoundManager.instance.LoadSound(soundEnemyShoot2, 0.6f);
        SoundManager.instance.LoadSound(soundEnemyShoot3, 0.5f);
        SoundManager.instance.LoadSound(soundEnemyMachineGun, 0.5f);

        // The organic and metallic hit clips share 0.35f, while the field force hit uses 0.7f.
        SoundManager.instance.LoadSound(soundEnemyHitOrganic1, 0.35f);
        SoundManager.instance.LoadSound(soundEnemyHitOrganic2, 0.35f);
        SoundManager.instance.LoadSound(soundEnemyHitMetallic, 0.35f);
        SoundManager.instance.LoadSound(soundEnemyHitFieldForce, 0.7f);
        SoundManager.instance.LoadSound(soundExplosionEnemyBoss, 1.0f);
        SoundManager.instance.LoadSound(soundEnemyCreated, 1f);
        SoundManager.instance.LoadSound(soundWaveCreated, 1f);
        SoundManager.instance.LoadSound(soundPlayerHit, 0.5f);
        // The two player fire clips get the lowest value of all, 0.15f.
        SoundManager.instance.LoadSound(soundPlayerFire, 0.15f);
        SoundManager.instance.LoadSound(soundPlayerFire3Way, 0.15f);
        SoundManager.instance.LoadSound(soundPlayerMissile, 0.5f);
        SoundManager.instance.LoadSound(soundExplosionPlayerMissile, 1f);
        SoundManager.instance.LoadSound(soundDeadPlayer, 1f);

        SoundManager.instance.LoadSound(soundPickUpObject, 0.7f);
        // soundMegaBombPlayer is the only clip registered with a value above 1.
        SoundManager.instance.LoadSound(soundMegaBombPlayer, 1.3f);
	}

    /// <summary>
    /// Sets all 25 clip fields to null, the five music clips included.
    /// </summary>
    void OnDestroy()
    {
        soundEnemyDead = null;
        soundEnemyShoot1 = null;
        soundEnemyShoot2 = null;
        soundEnemyShoot3 = null;
        soundEnemyMachineGun = null;

        soundEnemyHitOrganic1 = null;
        soundEnemyHitOrganic2 = null;
        soundEnemyHitMetallic = null;
        soundEnemyHitFieldForce = null;
        soundExplosionEnemyBoss = null;
        soundEnemyCreated = null;
        soundWaveCreated = null;
        soundPlayerHit = null;
        soundPlayerFire= null;
        soundPlayerFire3Way = null;
        soundPlayerMissile = null;
        soundDeadPlayer = null;
        soundPickUpObject = null;
        soundMegaBombPlayer = null;
        soundExplosionPlayerMissile= null;

        menuMusic = null;

        gameMusic1 = null;
        gameMusic2 = null;
        gameMusic3 = null;
        gameMusicBoss = null;
    }
}

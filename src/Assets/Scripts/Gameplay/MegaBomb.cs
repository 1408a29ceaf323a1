/*
 * Plays a timed mega bomb sequence. LaunchBomb tweens a group of ships across the screen for 3
 * seconds. UpdateBomb reads the ships' local x to trigger explosions, bullet clearing and enemy
 * damage through the BulletRootManager passed to LaunchBomb, and reschedules itself through
 * TimerManager every two fixed time steps while isAlive. Start must run first, since it fills
 * explosionList from named children and caches the camera that LaunchBomb uses. StopUpdate ends
 * the run, hides or stops the effects, puts the explosion root back at its starting x and raises
 * E_EvntMegaBombFinished, while the global pause event pauses and resumes the ship tween.
 */
using UnityEngine;
using System.Collections.Generic;

public class MegaBomb : MonoBehaviour {

    // the callback

    public System.Action E_EvntMegaBombFinished;

    /// <summary>
    /// Stage counter: 0 before the first explosion, 1 to 8 after each Explosion-mode stage (only 1
    /// in high quality mode), and 9 once StopUpdate has run; each stage requires the previous
    /// value, so it fires at most once per launch.
    /// </summary>
    private int explosionStep;

    private Transform tr;

    // the tween root

    public GameObject shipsTween;

    // root explosion

    public GameObject rootExplosions;

    // explosion list

    private List<GameObject> explosionList = new List<GameObject>();

    /// <summary>
    /// Start and end local positions of the ship tween; the start is read from the scene in Start
    /// and restored on every launch.
    /// </summary>
    private Vector3 initShipFromTweenPosition;
    private Vector3 initShipToTweenPosition;

    /// <summary>
    /// World x of the explosion root at Start; UpdateBomb drifts the root left and StopUpdate
    /// returns it to this x.
    /// </summary>
    private float initXPositionRootExplosion;

    // bullet manager

    private BulletRootManager bulletManager;

    /// <summary>
    /// True from LaunchBomb until StopUpdate; while false, UpdateBomb does nothing and schedules no
    /// further tick.
    /// </summary>
    private bool isAlive;

    // the 3d camera reference
    private Camera the3DCamera;

    // the public variables

    public _megaBombType megaBombTye = _megaBombType.Explosion;

    /// <summary>
    /// Value handed to CheckCollisionsWithEnemies at each damaging stage.
    /// </summary>
    public int explosionDamage = 250;

    public bool GetIsAlive()
    {
        return isAlive;
    }

	void Awake () {

        tr = transform;  // cashing transform
	
	}
	
    /// <summary>
    /// Subscribes to the pause event and builds explosionList; every named child must exist,
    /// because a missing one makes the following line throw, and the list order decides which
    /// effects each stage uses.
    /// </summary>
    void Start()
    {
        RootGameManager.instance.E_EventGamePaused += SetGameInPause;

        switch (megaBombTye)
        {
            case _megaBombType.Explosion:

                // Explosion mode stores each planeExplosion child and deactivates its parent
                // ExplosionN object, so UpdateBomb later shows it through go.transform.parent;
                // list index i maps to the child Explosion i, for 0 to 23.
                for (int i = 0; i < 24; i++)
                {

                    Transform explosion = transform.FindChild("RootExplosions/Explosion" + i);
                    Transform explosionPlane = explosion.FindChild("planeExplosion");

                    // add to list

                    explosionList.Add(explosionPlane.gameObject);

                    // disable temporally
                    explosionPlane.parent.gameObject.SetActive(false);
                }

                break;
            case _megaBombType.ExplosionHighQuality:

                // High quality mode stores the 36 thunderbolt objects themselves and stops their
                // particle systems, children included, so nothing plays until the single strike in
                // UpdateBomb.
                for (int i = 0; i < 36; i++)
                {

                    Transform explosion = transform.FindChild("RootExplosions/CFXM_Thunderbolt" + i);

                    // add to list

                    explosionList.Add(explosion.gameObject);

                    // disable temporally
                    explosion.particleSystem.Stop(true);
                }

                break;


        }

        // get init reference

        initShipFromTweenPosition = shipsTween.transform.localPosition;
        // Fixed end point of the ship tween in local space; the explosion stages are keyed to x
        // values between 2 and 26.6 along this path.
        initShipToTweenPosition = new Vector3(38, 6, 0);

        // get the root explosion

        initXPositionRootExplosion = rootExplosions.transform.position.x;

        // update orientation

        the3DCamera = Camera.main; // the 3d camera
    }

    /// <summary>
    /// Drops the references held for a launch, including the explosion list itself.
    /// </summary>
    void OnDisable()
    {
        the3DCamera = null;

        shipsTween = null;
        explosionList.Clear();
        explosionList = null;
        bulletManager = null;
    }

    /// <summary>
    /// Removes the pause subscription added in Start.
    /// </summary>
    void OnDestroy()
    {
        RootGameManager.instance.E_EventGamePaused -= SetGameInPause;
    }

    // set game paused variable

    private void SetGameInPause(bool theValue)
    {
        // True pauses the ship tween and false resumes it; UpdateBomb's own timer chain is not
        // touched here.
        if(theValue){

            PauseMegaBomb();
        }
        else{

            ResumeMegaBomb();
        }
    }

    /// <summary>
    /// Starts one run: Start must already have set the3DCamera and explosionList. It resets
    /// explosionStep, stores the bullet manager used by the damaging stages, restarts the ship
    /// tween from its start position, and calls UpdateBomb once, which then keeps rescheduling
    /// itself.
    /// </summary>
    public void LaunchBomb(BulletRootManager thebulletManager)
    {

        // restart explosion

        explosionStep = 0; // restart value

        // the bullet manager

        bulletManager = thebulletManager;

        // update the orientation from the bomb 
        // fix the Z so it would be often the ships

        Vector3 screenCenter = the3DCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));

        // ScreenToWorldPoint with a depth of 0 gives a point at the camera's own position plane,
        // and only its z is taken: x and y stay, and the bomb moves to that depth.
        tr.position = new Vector3(tr.position.x, tr.position.y, screenCenter.z);


        // Resetting to the start before creating the tween makes a repeated launch replay the same
        // path and cross the same stage thresholds.
        shipsTween.transform.localPosition = initShipFromTweenPosition;

        // add the animation

        LeanTween.moveLocal(shipsTween, initShipToTweenPosition, 3f)
            .setEase(LeanTweenType.linear);

        // start the bomb

        // let see

        isAlive = true;

        // update the bomb

        UpdateBomb();
    }

    private void PauseMegaBomb()
    {
        // Pauses only while a tween is running on shipsTween, for example not after the 3-second
        // move has finished.
        if (LeanTween.isTweening(shipsTween))
        {

            LeanTween.pause(shipsTween);
        }
    }

    private void ResumeMegaBomb()
    {
        LeanTween.resume(shipsTween);
    }

    /// <summary>
    /// One tick of the sequence; while alive it schedules the next tick 2 × fixedDeltaTime later
    /// and moves the explosion root left by 1.2 × fixedDeltaTime, for example 0.024 units with a
    /// 0.02 s fixed step.
    /// </summary>
    private void UpdateBomb()
    {
        if (isAlive)
        {

            // move them..

            rootExplosions.transform.Translate(-1.2f * Time.fixedDeltaTime, 0f, 0f);

            // this is the mega bomb..

            switch(megaBombTye)
            {
                // Eight stages, each opening when the ships' local x lies in its window (2 to 5.5,
                // 5.8 to 8.6, 8.8 to 11.6, and so on up to 23.8 to 26.6) and explosionStep equals
                // the stage before it; each stage resets and shows three explosions, indices 3 ×
                // (stage − 1) to 3 × stage − 1, and plays the bomb sound.
                case _megaBombType.Explosion :

                    // first explosion

                    if (shipsTween.transform.localPosition.x > 2f)
                    {

                        // Example: a tick at x = 3.0 with explosionStep 0 shows explosions 0 to 2
                        // and sets the step to 1; the next tick at x = 3.2 fails the step check,
                        // so stage one does not repeat.
                        if (shipsTween.transform.localPosition.x < 5.5f && explosionStep == 0)
                        {
                            explosionStep = 1;

                            // activate explosion

                            for (int i = 0; i < 3; i++)
                            {
                                GameObject go = explosionList[i];

                                // activate

                                go.GetComponent<AnimationFrames>().ResetAnimation();

                                go.transform.parent.gameObject.SetActive(true);
                            }

                            // play sound

                            SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);

                        }
                    }

                    // second explosion

                    if (shipsTween.transform.localPosition.x > 5.8f)
                    {
                        // Stage two also calls RemoveBulletsFromScreen before showing explosions 3
                        // to 5.
                        if (shipsTween.transform.localPosition.x < 8.6f && explosionStep == 1)
                        {

                            bulletManager.RemoveBulletsFromScreen();

                            explosionStep = 2;

                            // activate explosion

                            for (int i = 3; i < 6; i++)
                            {
                                GameObject go = explosionList[i];

                                // activate

                                go.GetComponent<AnimationFrames>().ResetAnimation();

                                go.transform.parent.gameObject.SetActive(true);
                            }

                            // play sound

                            SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);

                        }
                    }

                    // third explosion

                    if (shipsTween.transform.localPosition.x > 8.8f)
                    {

                        // Stage three damages enemies around explosion 7, the middle of its group
                        // 6 to 8, passing 30f with explosionDamage.
                        if (shipsTween.transform.localPosition.x < 11.6f && explosionStep == 2)
                        {
                            explosionStep = 3;

                            // activate explosion

                            for (int i = 6; i < 9; i++)
                            {
                                GameObject go = explosionList[i];

                                // activate

                                go.GetComponent<AnimationFrames>().ResetAnimation();

                                go.transform.parent.gameObject.SetActive(true);
                            }

                            // close quarters explosion

                            bulletManager.CheckCollisionsWithEnemies(explosionList[7].transform.position, 30f, explosionDamage);

                            // play sound

                            SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);
                        }
                    }

                    // fourth explosion

                    if (shipsTween.transform.localPosition.x > 11.8f)
                    {

                        if (shipsTween.transform.localPosition.x < 14.6f && explosionStep == 3)
                        {
                            explosionStep = 4;

                            // activate explosion

                            for (int i = 9; i < 12; i++)
                            {
                                GameObject go = explosionList[i];

                                // activate

                                go.GetComponent<AnimationFrames>().ResetAnimation();

                                go.transform.parent.gameObject.SetActive(true);
                            }

                            // play sound

                            SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);
                        }
                    }

                    // fifth explosion

                    if (shipsTween.transform.localPosition.x > 14.8f)
                    {

                        if (shipsTween.transform.localPosition.x < 17.6f && explosionStep == 4)
                        {
                            explosionStep = 5;

                            // activate explosion

                            for (int i = 12; i < 15; i++)
                            {
                                GameObject go = explosionList[i];

                                // activate

                                go.GetComponent<AnimationFrames>().ResetAnimation();

                                go.transform.parent.gameObject.SetActive(true);
                            }

                            // play sound

                            SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);
                        }
                    }

                    // sixth explosion

                    if (shipsTween.transform.localPosition.x > 17.8f)
                    {

                        if (shipsTween.transform.localPosition.x < 20.6f && explosionStep == 5)
                        {
                            explosionStep = 6;

                            // activate explosion

                            for (int i = 15; i < 18; i++)
                            {
                                GameObject go = explosionList[i];

                                // activate

                                go.GetComponent<AnimationFrames>().ResetAnimation();

                                go.transform.parent.gameObject.SetActive(true);
                            }

                            // close quarters explosion

                            bulletManager.RemoveBulletsFromScreen();

                            // Stage six, after clearing bullets again, damages around explosion
                            // 16, the middle of group 15 to 17, passing 50f instead of the 30f
                            // used at stage three.
                            bulletManager.CheckCollisionsWithEnemies(explosionList[16].transform.position, 50f, explosionDamage);

                            // play sound

                            SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);
                        }
                    }

                    // seventh explosion

                    if (shipsTween.transform.localPosition.x > 20.8f)
                    {

                        if (shipsTween.transform.localPosition.x < 23.6f && explosionStep == 6)
                        {
                            explosionStep = 7;

                            // activate explosion

                            for (int i = 18; i < 21; i++)
                            {
                                GameObject go = explosionList[i];

                                // activate

                                go.GetComponent<AnimationFrames>().ResetAnimation();

                                go.transform.parent.gameObject.SetActive(true);
                            }

                            // play sound

                            SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);
                        }
                    }

                    // eight explosion

                    if (shipsTween.transform.localPosition.x > 23.8f)
                    {

                        // The last stage schedules StopUpdate 1.2 s later; ticks keep running in
                        // the meantime, but with explosionStep at 8 no stage matches.
                        if (shipsTween.transform.localPosition.x < 26.6f && explosionStep == 7)
                        {
                            explosionStep = 8;

                            // activate explosion

                            for (int i = 21; i < 24; i++)
                            {
                                GameObject go = explosionList[i];

                                // activate

                                go.GetComponent<AnimationFrames>().ResetAnimation();

                                go.transform.parent.gameObject.SetActive(true);
                            }

                            // play sound

                            SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);

                            // finish and stop animiation
                            TimerManager.StartTimer(1.2f, StopUpdate);

                        }
                    }


                    break;
                // High quality mode has a single stage: on the first tick with x above 2 it plays
                // all 36 thunderbolts, clears bullets, damages around thunderbolt 18 with 50f, and
                // schedules StopUpdate 3 s later.
                case _megaBombType.ExplosionHighQuality:

                    // the thunderbolts strike all together as the ships come in

                    if (shipsTween.transform.localPosition.x > 2f && explosionStep == 0)
                    {
                        explosionStep = 1;

                        for (int i = 0; i < 36; i++)
                        {
                            explosionList[i].particleSystem.Play(true);
                        }

                        bulletManager.RemoveBulletsFromScreen();

                        bulletManager.CheckCollisionsWithEnemies(explosionList[18].transform.position, 50f, explosionDamage);

                        SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);

                        // finish and stop animiation once the ships have passed
                        TimerManager.StartTimer(3f, StopUpdate);
                    }

                    break;

            }

            // StopUpdate sets isAlive to false and explosionStep to 9, so no tick is scheduled
            // after it has run.
            if (explosionStep != 9)
                TimerManager.StartTimer(Time.fixedDeltaTime * 2, UpdateBomb);

        }
    }

    /// <summary>
    /// Ends the run: clears isAlive first, so GetIsAlive already reports false when the finished
    /// event runs and any pending tick does nothing. It then hides every Explosion object or stops
    /// every thunderbolt, and moves the explosion root back to its starting x while keeping y and
    /// z.
    /// </summary>
    private void StopUpdate()
    {

        isAlive = false;
        explosionStep = 9; // completed

        // stop explosions

        switch (megaBombTye)
        {
            case _megaBombType.Explosion:


                for (int i = 0; i < 24; i++)
                {
                    GameObject go = explosionList[i];

                    // activate

                    go.transform.parent.gameObject.SetActive(false);
                }

                break;
            case _megaBombType.ExplosionHighQuality:

                for (int i = 0; i < 36; i++)
                {
                    GameObject go = explosionList[i];

                    // stop the explosion and animation

                    go.particleSystem.Stop(true);
                }

                break;

        }

        // restart root explosions

        rootExplosions.transform.position = new Vector3(initXPositionRootExplosion, 
                                                        rootExplosions.transform.position.y,
                                                        rootExplosions.transform.position.z);

        // invoke delegate

        if (E_EvntMegaBombFinished != null)
        {
            E_EvntMegaBombFinished();
        }
    }
}

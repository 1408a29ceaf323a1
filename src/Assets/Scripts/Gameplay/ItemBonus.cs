using UnityEngine;

public class ItemBonus : MonoBehaviour
{
    // effect attached for explosion

    public ParticleSystem effectAttached;
    public Transform childAttached;

    public float rotationSpeed = 75f;   // the rotation speed for my items.. power ups

    // transform

    private Transform tr;

    // item bonus type

    private BonusType itemBonusType;

    private float bonusTime;

    // is alive

    private bool isAlive;

    // game paused

    private bool gamePaused;

    // this is where i get all reference
	void Awake () {
	
        tr = transform;

    }

    void Start()
    {
        // Subscribed in Start, so RootGameManager.instance must already be set by then.
        RootGameManager.instance.E_EventGamePaused += SetGameInPause;
        RootGameManager.instance.E_EvntRestartGame += RemoveItemFromScreen;

        // Stops the effect and its children so it only plays on removal.
        effectAttached.Stop(true);
    }

    // remove delegate registration
    void OnDestroy()
    {
        // The manager may already be gone during scene teardown, so unsubscribing is skipped then.
        if (RootGameManager.instance != null)
        {
            RootGameManager.instance.E_EvntRestartGame -= RemoveItemFromScreen;

            RootGameManager.instance.E_EventGamePaused -= SetGameInPause;
        }
    }

    // set game paused variable

    private void SetGameInPause(bool theValue)
    {
        gamePaused = theValue;
    }

    public BonusType GetBonusType()
    {
        return itemBonusType;
    }

    public float GetTimerBonus()
    {
        return bonusTime;
    }

    // this method is to confirm the item is alive or not

    public bool GetIsAlive()
    {
        return isAlive;
    }

    // this method is setup all parameters for spawning

    public void SpawnItemOnPositionWithType(Vector3 pos, BonusType theType, float timer)
    {

        // is alive

        isAlive = true;

        // reset position of any child attached

        childAttached.localPosition = Vector3.zero;

        // reset bonus value

        itemBonusType = theType;

        // let see

        tr.position = pos;

        // bonus timer

        bonusTime = timer;
    }

    public void RemoveItemFromScreen()
    {
        isAlive = false;

        // move child

        childAttached.localPosition = new Vector3(-3000f, -3000f, -4000f);

        // play effect

        effectAttached.Play();

        // delay the dissable option for object after the 
        // animation has completed: 1.2 secs

        TimerManager.StartTimer(1.2f, DisableObject);

       
    }

    private void DisableObject()
    {
        isAlive = false;

        // Parks the item off-screen instead of deactivating it, so SpawnItemOnPositionWithType can
        // reuse it.
        tr.position = new Vector3(-3000f, -3500f, -3000f);
    }

    // let's build the update method for my class

    void Update()
    {

        // main values

        if(isAlive && !gamePaused){

            // Moves left 1.8 units per second in local space. For example, half a second moves it
            // 0.9 units.
            tr.Translate(-1.8f * Time.deltaTime, 0f, 0f); 

        }

    }
}

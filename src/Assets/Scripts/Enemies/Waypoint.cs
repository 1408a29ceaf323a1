using UnityEngine;

// this is an extra slot element for our enemies
// for instance.. our enemies when they reach an specific waypoints
// might change behavior.. ie: might fire sometimes.. to activate
// this we neeed to check the variable behaviorToDo... 
public class Waypoint : MonoBehaviour
{

    // control behaviour when reaching waypoint

    public bool canFire;  // the enemy will fire on this waypoint

    public bool secondaryFire; // some shooting points would be alternate instead of simultaneous


    public bool changeSpeedToFast; // the enemy changed to fast mode
    public bool changeSpeedToSlow; // the enemy more slow

    // experimental (active change speed waypoint)

    public float newSpeedIncrease;  // % of change

    public bool orientToPath;

    public bool pause;  // the enemy will pause on this waypoint
    public bool useloopAnimation; // this is for a loop animation

    /// <summary>
    /// Seconds to hold at this waypoint. Defaults to one second and sits beside the pause flag.
    /// </summary>
    public float pausedTime = 1f;

    /// <summary>
    /// Defaults to true, so a waypoint aims unless it is unchecked in the inspector.
    /// </summary>
    public bool aimToTarget = true;
}

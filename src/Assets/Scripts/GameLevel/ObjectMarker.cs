using UnityEngine;

// ***** whatever this class marks on level.. becomes level object *****
// **** is the main reference/waypoint marker for other classes ******
public class ObjectMarker : MonoBehaviour {

    // this is the main id differenciator
    public int objectID
    {
        // Auto-properties are not serialized by Unity, so this id must be assigned from code.
        get;
        set;
    }

    // type of target object
    public _GroundObjectTargets thisTargetType;

    // this is assigned if the object began a WP / navmesh

    public WaypointsManager assignedPathWP;

    public int objectTileID;

    // designed prefab links to this object

    public GameObject thePrefab;

    // for some objects.. they need to rotate according to navmesh path
    public bool rotateToMatchPoint;


    void Awake()
    {
        // Layer 2 is Unity's built-in Ignore Raycast layer, so physics raycasts pass through every
        // marker.
        gameObject.layer = 2; // NOT RAYCASTED .. Ignore raycast
    }
	
}

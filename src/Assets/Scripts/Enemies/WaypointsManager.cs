using UnityEngine;
using System.Collections.Generic;

// an ordered path for the enemies: the waypoints are the children of this object, in order,
// each one with a Waypoint component that tells what the enemy does when it arrives there
public class WaypointsManager : MonoBehaviour
{
	public int tileID;												// the level tile this path belongs to

	private List<Transform> _waypoints;							// the path, in the order it is walked
	private List<Waypoint> _waypointsData;							// the behaviour of each waypoint

	private void Awake()
	{
		ReadWaypoints();
	}

	// read the children as the waypoints of the path
	private void ReadWaypoints()
	{
		_waypoints = new List<Transform>();
		_waypointsData = new List<Waypoint>();
		Transform tr = transform;
		for (int i = 0; i < tr.childCount; i++)
		{
			Transform child = tr.GetChild(i);
			_waypoints.Add(child);
			_waypointsData.Add(child.GetComponent<Waypoint>());
		}
	}

	// the index is kept inside the path (the callers ask one past both ends)
	private int ClampID(int id)
	{
		if (_waypoints == null)
		{
			ReadWaypoints();
		}
		return Mathf.Clamp(id, 0, _waypoints.Count - 1);
	}

	private Waypoint GetData(int id)
	{
		return _waypointsData[ClampID(id)];
	}

	public Transform GetWaypointByID(int id)
	{
		return _waypoints[ClampID(id)];
	}

	public Transform GetNextWaypointByID(int id)
	{
		return _waypoints[ClampID(id + 1)];
	}

	public int ReturnPathLength()
	{
		if (_waypoints == null)
		{
			ReadWaypoints();
		}
		return _waypoints.Count;
	}

	public bool ReturnCanFire(int id)
	{
		Waypoint wp = GetData(id);
		return wp != null && wp.canFire;
	}

	public bool ReturnSecondaryCanFire(int id)
	{
		Waypoint wp = GetData(id);
		return wp != null && wp.secondaryFire;
	}

	public bool ReturnChangeSpeedToFast(int id)
	{
		Waypoint wp = GetData(id);
		return wp != null && wp.changeSpeedToFast;
	}

	public bool ReturnChangeSpeedToSlow(int id)
	{
		Waypoint wp = GetData(id);
		return wp != null && wp.changeSpeedToSlow;
	}

	public float ReturnGetNewSpeed(int id)
	{
		Waypoint wp = GetData(id);
		return wp != null ? wp.newSpeedIncrease : 0f;
	}

	public bool ReturnPausedWP(int id)
	{
		Waypoint wp = GetData(id);
		return wp != null && wp.pause;
	}

	public float ReturnPausedTime(int id)
	{
		Waypoint wp = GetData(id);
		return wp != null ? wp.pausedTime : 0f;
	}

	public bool ReturModifyAimTarget(int id)
	{
		Waypoint wp = GetData(id);
		return wp != null && wp.aimToTarget;
	}

	public bool ReturnOrientToPath(int id)
	{
		Waypoint wp = GetData(id);
		return wp != null && wp.orientToPath;
	}

	public bool ReturnLoopAnimation(int id)
	{
		Waypoint wp = GetData(id);
		return wp != null && wp.useloopAnimation;
	}

	// walk the path the other way round
	public void ReversePath()
	{
		if (_waypoints == null)
		{
			ReadWaypoints();
		}
		_waypoints.Reverse();
		_waypointsData.Reverse();
	}
}

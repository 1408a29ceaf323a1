using UnityEngine;
using System.Collections.Generic;

// a ground enemy part that a missile can track
public interface IGroundEnemy
{
	bool GetIsAlive();
	Vector3 GetPosition();
}

// a ground enemy made of parts (IGroundEnemy children)
public interface IGroundEnemyParent
{
	List<MonoBehaviour> ReturnChildList();
}

// a ground enemy that is left broken on its tile after the waves are over
public interface IGroundBrokenEnemies
{
	void SpawnOnlyObject();
}

// the big tentacles of the last level
public interface IGroundFinalTentacles
{
	void ActiveObject();
}

// the brain bugs of level 8
public interface IGroundBrainBug
{
	void ActiveObject();
}

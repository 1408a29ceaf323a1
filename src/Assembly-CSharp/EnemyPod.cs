/*
 * Implements an enemy that is never made alive: setup, removal and positioning only place it at
 * its initial position and clear isAlive, and its hit, shot, update and activation handlers do
 * nothing.
 */
using UnityEngine;

public class EnemyPod : BaseEnemy, IGroundBrokenEnemies {
	public override void Awake () {
		base.Awake ();
	}

	public override void Start () {
		base.Start ();
		// Cleared after base.Start so the pod begins inactive.
		isAlive = false;
	}

	public override void RestartEnemy () {
		base.RestartEnemy ();
	}

	public override void RemoveDeadEnemy () {
		isAlive = false;
	}

	public override void EnableHitEffect (int _valueHit) {
	}

	public override void EnableHitEffect (int _valueHit, Vector3 pos, _BulletTypes bulletType) {
	}

	public override void HandleE_EvntPrimaryShootFired () {
	}

	public override void UpdateEnemy () {
	}

	public override void SetEnemyPosition () {
		tr.position = initialPosition;
		isAlive = false;
	}

	public override void ActivateEnemy () {
	}

	public void SpawnOnlyObject () {
		tr.position = initialPosition;
		isAlive = false;
	}
}

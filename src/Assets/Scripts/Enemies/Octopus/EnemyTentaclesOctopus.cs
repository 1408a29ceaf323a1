using UnityEngine;

public class EnemyTentaclesOctopus : MonoBehaviour {


	public delegate void EvntEnemyDead(); // evento: hay varios metodos para lanzar el evento, este en concreto no se lanza desde el mismo objeto, si no que otro objeto en concreto pide lanzar este evento invocandolo
	

	public Animation explosionAnimation;
	
	public Transform renderMesh;
	public Transform hitBox;
	


	private Transform thisTR;
	private Health healthEnemy;
	
	private bool isAlive;
	
	

	private Camera the3DCamera;
	private PlayerManager thePlayer;

	private int tagID;


	public float sqrDetectionRadius{ get; private set; }

	public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;
	public float timeToDisableExplosion = 0.8f;
	

	
	public Color colorhits = new Color();
	private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
	private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();

	public float hitTime = 0.1f;
	public float detectionBulletRadius = 1f;

	
	
	
	public void setDelegateDead(EvntEnemyDead newcallback){ // este metodo se encarga de asignar un metodo a lanzar cuando el objeto lance el evento E_
		E_EvntEnemyDead = newcallback;
	}
	
	public EvntEnemyDead E_EvntEnemyDead = null; // evento propio, necesitaariamos en este tipo de eventos que internamente los eventos empiezen por E_, para así diferenciarlo de los delegados. Deben ser PUBLICS.
	
	public Vector3 GetEnemyPosition(){
		return hitBox.position;
	}
	
	public bool GetAlive() {
		return isAlive;
	}
	
	void Awake() {
		thisTR = transform;
		healthEnemy = GetComponent<Health>();
	}
	
	
	
	void Start() {
		// Stored squared, for example 1.5 gives 2.25.
		sqrDetectionRadius = detectionBulletRadius * detectionBulletRadius;
		tagID = Shader.PropertyToID("_Color");
		materialProperty.AddColor(tagID, colorhits);
		materialPropertyWhite.AddColor(tagID, Color.white);
		thePlayer = RootGameManager.instance.thePlayer;
		the3DCamera = Camera.main;
		explosionAnimation.gameObject.SetActive(false);
		healthEnemy.setDelegateNoHealth(EnemyIsDead); // para asignar el delegado a un evento, lo que conseguimos con esta línea es que cuando se lance el evento, llamemos directamente a la función pasada en el parámetro, de esta forma obtenemos el acceso instantaneo que estabamos buscando
		// Detached so the hit box's world position can be set directly, independent of this
		// object, then parked far away until Update starts placing it.
		hitBox.parent = null;
		hitBox.position = new Vector3(-3000, -2000, -2000);
	}
	
	
	void OnDestroy() {
		materialProperty = null;
		materialPropertyWhite = null;
		healthEnemy = null;
	}
	
	private void RemoveHealth(int _valueHit) { // borra 'ValueHit' puntos de vida, y en caso de tener la vida a cero o menor, lanza el evento de destrucción
		if(healthEnemy != null)
			healthEnemy.RemoveHealth(_valueHit);
	}
	
	
	/// <summary>
	/// Listeners run before isAlive is cleared and the mesh is hidden.
	/// </summary>
	void EnemyIsDead() {
		EnableDeathEffect();
		if(E_EvntEnemyDead != null) 
			E_EvntEnemyDead(); // lanzamos mas eventos en caso de tenerlos para que los objetos que escuchan a estos eventos puedan actuar
		PlayExplosionAnimation();
		RemoveDeadEnemy();
	}
	
	
	private void RemoveDeadEnemy() {
		isAlive = false;
		renderMesh.gameObject.SetActive(false);
		// Health is refilled right away so the enemy can be reused without a fresh Health setup.
		if(healthEnemy != null)
			healthEnemy.RestoreHealth();
		hitBox.transform.position = new Vector3(-3000f, -3000f, -4000f);
	}
	
	
	
	public void ActivateEnemy() {
		isAlive = true;
	}
	
	/// <summary>
	/// isAlive stays false here, so hits are ignored until ActivateEnemy is called.
	/// </summary>
	public void Restart() {
		isAlive = false;
		ResetHitColor();
		if(healthEnemy != null)
			healthEnemy.RestoreHealth();
		hitBox.transform.position = new Vector3(-3000f, -3000f, -4000f);
		renderMesh.gameObject.SetActive(true);
		DisableAnimation();
	}
	
	public void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType) {
		if(isAlive) {
			RemoveHealth(_valueHit);
			// A killing hit only plays the sound, with no missile explosion and no tint.
			if(healthEnemy.GetHealth() <= 0) {
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
				return;
			}
			if(bulletType == _BulletTypes._missileBullet) {
				SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
				ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, thisTR.position, thisTR.position, 1f, false);
			}
			renderMesh.renderer.SetPropertyBlock(materialProperty);
			// Each hit starts another timer, so rapid hits can reset the colour before the last
			// hit's hitTime is up.
			TimerManager.StartTimer(hitTime, ResetHitColor);
			
			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
		}
	}

	
	/// <summary>
	/// This path has no death check and always tints, even on a killing hit.
	/// </summary>
	public void EnableHitEffectMegaBomb(int _valueHit) {
		if(isAlive) {
			RemoveHealth(_valueHit);
			renderMesh.renderer.SetPropertyBlock(materialProperty);
			TimerManager.StartTimer(hitTime, ResetHitColor);
			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
		}
	}


	private void ResetHitColor() {
		renderMesh.renderer.SetPropertyBlock(materialPropertyWhite);
	}
	
	
	
	
	private void EnableDeathEffect() {
		ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, thisTR.position, thisTR.position, 1f, false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
	}
	
	private void PlayExplosionAnimation() {
		explosionAnimation.gameObject.SetActive(true);
		explosionAnimation.Play();
		// Invoked by name, so renaming DisableAnimation breaks this without a compile error.
		this.Invoke("DisableAnimation", 3.0f);
	}
	
	private void DisableAnimation() {
		explosionAnimation.Stop();
		explosionAnimation.gameObject.SetActive(false);
	}




	private void RecalculateColliderBounds(ref Vector3 thePos) {
		
		float distance = (thisTR.position.x - thePlayer.GetPlayerPosition().x);
		
		float offsetY = 0f;
		
		// distance is this x minus the player's x, so an enemy behind the player falls into the
		// first band. A larger gap scales the y difference more, for example 12 gives 1.05.
		if(distance <= 7.5f) 
			offsetY = 0.75f;
		else if(distance <= 8.5f)
			offsetY = 0.85f;
		else if(distance <= 11.5f) 
			offsetY = 0.95f;
		else if(distance <= 14.5f)
			offsetY = 1.05f;
		else if(distance <= 25.5f)
			offsetY = 1.15f;
		else
			offsetY = 1.25f;

		// thePos.x is the viewport x, where 0 to 1 spans the screen. Each band shifts the hit box
		// along z by its own offset; for example 0.4 gives z minus 0.3. At 0 or less nothing
		// matches, so the hit box keeps its last position.
		if(thePos.x > 0f && thePos.x < 0.3f)
			hitBox.position = new Vector3(thisTR.position.x - ((thePlayer.GetPlayerPosition().y - thisTR.position.y)*offsetY), 0f, thisTR.position.z - (thePos.x + 0.3f));
		else if(thePos.x >= 0.3f && thePos.x < 0.5f)
			hitBox.position = new Vector3(thisTR.position.x - ((thePlayer.GetPlayerPosition().y - thisTR.position.y)*offsetY), 0f, thisTR.position.z - (thePos.x - 0.1f));
		else if(thePos.x >= 0.5f && thePos.x < 0.61f)
			hitBox.position = new Vector3(thisTR.position.x - ((thePlayer.GetPlayerPosition().y - thisTR.position.y)*offsetY), 0f, thisTR.position.z);
		else if(thePos.x >= 0.61f && thePos.x < 0.81f)
			hitBox.position = new Vector3(thisTR.position.x - ((thePlayer.GetPlayerPosition().y - thisTR.position.y)*offsetY), 0f, thisTR.position.z + (thePos.x - 0.1f));
		else if(thePos.x >= 0.81f && thePos.x < 0.91f)
			hitBox.position = new Vector3(thisTR.position.x - ((thePlayer.GetPlayerPosition().y - thisTR.position.y)*offsetY), 0f, thisTR.position.z + (thePos.x - 0.25f));
		else if(thePos.x >= 0.91f)
			hitBox.position = new Vector3(thisTR.position.x - ((thePlayer.GetPlayerPosition().y - thisTR.position.y)*offsetY), 0f, thisTR.position.z + (thePos.x - 0.5f));

		
	}
	
	void Update() {
		if(isAlive) {
			Vector3 thePos = the3DCamera.WorldToViewportPoint(thisTR.position);
			RecalculateColliderBounds(ref thePos);
		}
	}
	
}

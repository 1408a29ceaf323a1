using UnityEngine;
using System;

/// <summary>
/// Plain class driven by its owner. InitControls and SetCamera must run before UpdateMovements,
/// because tr, rb, childMesh and the3DCamera are used without null checks.
/// </summary>
public class PlayerControls  {


	private Transform   tr;
	private Rigidbody   rb;
	private Transform   childMesh;
	private Vector2     leftRightRotationLimit;
	private bool		isInMovement = false;
	private float 	    moveX = 0;
	private float       moveZ = 0;
	private enumShipDirection shipDirection;
	/// <summary>
	/// -1 means no finger is tracked. Only a Began touch while -1 claims one; other fingers are
	/// ignored.
	/// </summary>
	private int  fingerID             = -1;
	/// <summary>
	/// World-space target for Touches mode. Its y is replaced by initialPosition.y before use.
	/// </summary>
	private Vector3 lastTouch         = new Vector3(0,6.2f, 0);
	private Ray cameraTouchesRay;
	private int layerTouch            = 16384;
	private Vector3 screenPosForRelativeControls = Vector3.zero;
	private Camera the3DCamera;
	private float maxVelocity = 10f;
	/// <summary>
	/// Squared so it compares against sqrMagnitude without a square root: 10 gives 100.
	/// </summary>
	private float sqrMaxVelocity;
	private Vector3 velocityReference;
	private float screenPercentageY;

	public void SetLastTouch(Vector3 _value){

		lastTouch=_value;

	}
	public void SetCamera(Camera _value){

		the3DCamera = _value;
	}
	public void SetShipDirection(enumShipDirection _value){
		shipDirection=_value;
	}
	public void SetFingerID(int _value){

		this.fingerID=_value;
	}
	public void SetInMovement(bool _value){
		isInMovement=_value;
	}
	public bool GetIsInMovement(){
		return isInMovement;
	}

	public enumShipDirection GetShipDirection(){

		return shipDirection;
	}
	// we use an event to tell player that we hit a megabomb icade button, so the Player will release a mega bomb as if the player tapped
	// the respective button
	public Action E_EvntPlayerFireButton;
	public Action E_EvntPlayerMegaBombButton;


	//MOVEMENT
	public void InitControls(Transform _valueTr,Rigidbody _valueRb,Transform _childMesh,Vector2 _leftRightRotationLimit) {
		// Offsets the touch ray 13% of screen height upward so the target sits above the finger. A
		// 1080-pixel-high screen gives 140.4 px.
		screenPercentageY=Screen.height*0.13f;
		tr=_valueTr;
		rb= _valueRb;
		childMesh=_childMesh;
		leftRightRotationLimit=_leftRightRotationLimit;
		this.sqrMaxVelocity = this.maxVelocity * this.maxVelocity;
	}

	///ICADE INPUT
	public  void InitIcadeControls(){
		iCadeInput.Activate(true);
	}

	public void StopIcadeControls(){
		iCadeInput.Activate(false);
	}

	//IMPORTANT! I balanced the total velocity by fixed update here, so 50fps or 60fps will not matter to get similar speeds while touching the screen and moving
	// BECAUSE DELTA TIME HERE IS BECOMING DIFFERENT! : When too much enemies on scrren we loose fps, before if we set time scale to 0, we drop performance from
	// to low to medium, (because is freezed) when we just set juice to "low", then we loose 10 fps compared to before.
	//IF Time.scale !=1 then time.deltatime is not equal with fixeddelta time. ONLY in fixed update you have the actual fixed delta time!!
	public void UpdateMovementRigidBody(){
		
		// Y is dropped and the vectors normalized, so a tilted transform neither pushes vertically
		// nor weakens the force.
		Vector3 tempForward = new Vector3(tr.forward.x,0,tr.forward.z);
		Vector3 tempRight   = new Vector3(tr.right.x,0,tr.right.z);
		
		// Touch x drives the backward axis with gain 240. Touch y drives the right axis with gain
		// 340.
		rb.AddForce(moveX *-tempForward.normalized * 240 * Time.deltaTime);
		rb.AddForce(moveZ * tempRight.normalized * 340 * Time.deltaTime);
	}

	public void UpdateMovements(UnityEngine.Vector3 initialPosition){

		// Touches are skipped while over UI. iCade and joystick are still polled below.
		if(!UICamera.isOverUI){
			if (Input.touchCount>0) {
				for (int i = 0; i < Input.touchCount; i++) {
					switch (RootGameManager.instance._controls) {
						case ControlType.GravityBased:
							GravityControls(i);
							break;
						case ControlType.Touches:
							TouchControl(i);
							break;
						case ControlType.Relative:
							RelativeControl(i);
							break;
					    default:
						break;
					}
				}
			}
		}
		
		switch (RootGameManager.instance._controls) {
				case ControlType.iCade:
					MovementIcade ();
				break; 
				case ControlType.Joystick:
					MovementJoystick ();
				break; 
				default:
				break;
		}


		// The release checks below run only once every 10 frames.
		int frame=(Time.frameCount%10);
		
		switch(RootGameManager.instance._controls){
			case ControlType.GravityBased:	// CLAMP MAX VELOCITY AND SET TO FALSE THE ISINMOVEMENT BOOL, only if touch is down and there is not more input detected by the device.
				if (rb.velocity.sqrMagnitude > sqrMaxVelocity)
	   				rb.velocity = rb.velocity.normalized * maxVelocity;
				
				// Clears a stuck movement state when no touches remain but no Ended or Canceled
				// phase was seen.
				if(frame==0 && Input.touchCount==0 && isInMovement==true){	// FRAMERATE INDEPENDANT, checks every 10 frames, Farcry 2 GDC Programs "Low level optimizations with flops"
					moveX=0;
					moveZ=0;
					fingerID = -1;
					shipDirection=enumShipDirection.None;
					isInMovement=false;
				}
				ClampPositionToSreenViewport ();
				break;
			case ControlType.Touches:
				if(frame==0 && Input.touchCount==0 && isInMovement){
					fingerID = -1;
					isInMovement=false;
					shipDirection=enumShipDirection.None;
				}
				if(isInMovement){	// KEEP FORCING THE MOVEMENT WHEN is touching the  screen
					Vector3 tempRotation=tr.position-lastTouch;
					// Dead zone of ±0.6. Inside it the previous direction is kept.
					if(tempRotation.z > 0.6f){
						shipDirection=enumShipDirection.Right;
					}
					if(tempRotation.z < -0.6f){
						shipDirection=enumShipDirection.Left;
					}
					
					lastTouch.y=initialPosition.y;
					// While touching, smoothTime is 0.06 at a max speed of 75. After release, 0.15
					// is used for inertia.
					tr.position = Vector3.SmoothDamp(tr.position, lastTouch,ref velocityReference, 0.06f,75f );
	            	RotationMovement (shipDirection);
					ClampPositionToSreenViewportTouchesControl();
						
					// Stops within 0.05 on x and z. The release branch uses a wider 0.15 so the
					// glide settles.
					if( (IsApproximately(tr.position.z,lastTouch.z,0.05f)) && (IsApproximately(tr.position.x,lastTouch.x,0.05f)) ){
						shipDirection=enumShipDirection.None;
						isInMovement=false;
					}
					
				}else if(!isInMovement){	// INERTIA WHEN RELEASED THE FINGER IS ON SCREEN
					if( (IsApproximately(tr.position.z,lastTouch.z,0.15f)) && (IsApproximately(tr.position.x,lastTouch.x,0.15f)) ){
						shipDirection=enumShipDirection.None;
					}else{
					
						Vector3 tempRotation=tr.position-lastTouch;
						if(tempRotation.z > 0.6f){
							shipDirection=enumShipDirection.Right;
						}
						if(tempRotation.z < -0.6f){
							shipDirection=enumShipDirection.Left;
						}
						
						lastTouch.y=initialPosition.y;
						tr.position = Vector3.SmoothDamp(tr.position, lastTouch,ref velocityReference, 0.15f ,75f);
		            	RotationMovement (shipDirection);
						ClampPositionToSreenViewportTouchesControl();
					}
				}
				break;
			case ControlType.Relative:	// Release the finger when it is no touching the screen
				if(isInMovement){
					// The setting sensitivityTouches caps the SmoothDamp speed.
					tr.position = Vector3.SmoothDamp(tr.position, screenPosForRelativeControls,ref velocityReference, 0.4f,RootGameManager.instance.sensitivityTouches );
					ClampPositionToSreenViewport();
				}
				break;
		    default:
			break;
		}
	}


	// JOYSTICK PC ANIMAITON CONTROL
	private void MovementJoystick(){
		// For Debug Testing of Movement without velocity/rigidbody, pure transform.position
		if (Input.GetKey ("a")){
			shipDirection=enumShipDirection.Left;
			// Z is the screen's horizontal axis and x its vertical. Keys move 10 units per second;
			// iCade moves 9.
			tr.position=new Vector3(tr.position.x, tr.position.y , tr.position.z + 10* Time.deltaTime);
			ClampPositionToSreenViewport ();
		}else if (Input.GetKey ("d")){
			shipDirection=enumShipDirection.Right;
			tr.position=new Vector3(tr.position.x, tr.position.y , tr.position.z - 10* Time.deltaTime);
			ClampPositionToSreenViewport ();
		}
		
		
		if (Input.GetKey ("w")){
			tr.position=new Vector3(tr.position.x + 10* Time.deltaTime, tr.position.y , tr.position.z);
			ClampPositionToSreenViewport ();
		}else if (Input.GetKey ("s")){
			tr.position=new Vector3(tr.position.x - 10* Time.deltaTime, tr.position.y , tr.position.z);
			ClampPositionToSreenViewport ();
		}
				
		
		// With no key held the direction is None. Rotation then leaves the mesh at its current
		// roll.
		if(!Input.GetKey ("s") && !Input.GetKey ("w") &&!Input.GetKey ("a") && !Input.GetKey ("d") ){
			shipDirection=enumShipDirection.None;
		}
		
		//ROTATION
		RotationMovementWithJoystick(shipDirection);
	}

	private void MovementIcade(){

		float valueHorizontal= iCadeInput.GetAxis("HORIZONTAL");
		float valueVertical  = iCadeInput.GetAxis("VERTICAL");

		if (valueHorizontal<0){
			shipDirection=enumShipDirection.Left;
			tr.position=new Vector3(tr.position.x, tr.position.y , tr.position.z + 9* Time.deltaTime);
			ClampPositionToSreenViewport ();
		}else if (valueHorizontal>0){
			shipDirection=enumShipDirection.Right;
			tr.position=new Vector3(tr.position.x, tr.position.y , tr.position.z - 9* Time.deltaTime);
			ClampPositionToSreenViewport ();
		}


		if (valueVertical > 0){
			tr.position=new Vector3(tr.position.x + 9* Time.deltaTime, tr.position.y , tr.position.z);
			ClampPositionToSreenViewport ();
		}else if (valueVertical < 0){
			tr.position=new Vector3(tr.position.x - 9* Time.deltaTime, tr.position.y , tr.position.z);
			ClampPositionToSreenViewport ();
		}
		

		if (valueVertical==0 && valueHorizontal == 0 ){
			shipDirection=enumShipDirection.None;
		}
		//ROTATION
		RotationMovementWithJoystick(shipDirection);


		// GetButtonDown fires once per press. The events are null-checked because they may have no
		// subscriber.
		if (iCadeInput.GetButtonDown ('h')==true) { // H button = Fire

			if(E_EvntPlayerFireButton!=null)
				E_EvntPlayerFireButton();
		}

		if (iCadeInput.GetButtonDown ('j')==true) { // J button = bombs away
			if(E_EvntPlayerMegaBombButton!=null)
				E_EvntPlayerMegaBombButton();
		}
	}



	//EXCLUSIVE GRAVITY BASED TILT CONTROLS ONLY, never toucehs the screen
	private void GravityControls(int touchid){
		//INIT TOUCH
		if (Input.GetTouch (touchid).phase==TouchPhase.Began && fingerID==-1) {
			fingerID = Input.GetTouch (touchid).fingerId;
			shipDirection=enumShipDirection.None;
		}	
		
		
		//MOVEMENT PHASE
		if (Input.GetTouch (touchid).phase == TouchPhase.Moved )
		{
			
			if(fingerID==Input.GetTouch (touchid).fingerId){
				
				//ROTATION
				if(Input.GetTouch(touchid).deltaPosition.x>2){
					shipDirection=enumShipDirection.Right;
					RotationMovement (shipDirection);
				}if(Input.GetTouch(touchid).deltaPosition.x<-2){
					shipDirection=enumShipDirection.Left;
					RotationMovement (shipDirection);
				}
				
				
				//HAS A DELTAPOSITION SO THE RIGIDBODY WILL USE FORCE AROUND
				if( (Input.GetTouch (touchid).deltaPosition.x > 0.3f) || (Input.GetTouch (touchid).deltaPosition.x < -0.3f) || (Input.GetTouch (touchid).deltaPosition.y > 0.3f) || (Input.GetTouch (touchid).deltaPosition.y < -0.3f) ) {
					isInMovement=true;
					// These values are kept from the last Moved delta. Force keeps applying until
					// Ended, Canceled or the 10-frame check clears them.
					moveX=Input.GetTouch(touchid).deltaPosition.x;
					moveZ=Input.GetTouch(touchid).deltaPosition.y;
				}
						
			}
		}
		
		
		//RELEASED THE FINGER PHASE
		if (Input.GetTouch (touchid).phase == TouchPhase.Ended )
		{
			if(fingerID==Input.GetTouch (touchid).fingerId){
				isInMovement=false;
				moveX=0;
				moveZ=0;
				fingerID = -1;
				shipDirection=enumShipDirection.None;
			}
		}
		
		//CANCELED IF YOU GO TO CONTROLS GRAVITAIONAL TO TOUCHES, PLAY WITH THE GRAVITY/ACCELEROMETER OR YOU WILL STUCK AND NEVER SET TO FALSE THE ISINMOVEMENT BOOL > STUCK
		if (Input.GetTouch (touchid).phase == TouchPhase.Canceled )
		{
			// Handled like Ended. Without this, isInMovement would stay true after a canceled
			// touch.
			if(fingerID==Input.GetTouch (touchid).fingerId){
				isInMovement=false;
				moveX=0;
				moveZ=0;
				fingerID = -1;
				shipDirection=enumShipDirection.None;
			}
		}
	}



	//EXCLUSIVE GRAVITY TOUCH BASED CONTROLS ONLY
	private void TouchControl(int touchid){
		//INIT TOUCH
		if (Input.GetTouch (touchid).phase==TouchPhase.Began && fingerID==-1) {
			isInMovement=false;
			fingerID = Input.GetTouch (touchid).fingerId;
			shipDirection=enumShipDirection.None;
			cameraTouchesRay = the3DCamera.ScreenPointToRay (new Vector3 (Input.GetTouch (touchid).position.x, Input.GetTouch (touchid).position.y+screenPercentageY, 0));
			RaycastHit hit;
			// Raycast against the layerTouch mask within 250 units. If the ray misses, lastTouch
			// keeps its previous value.
			if (Physics.Raycast (cameraTouchesRay, out hit, 250f, layerTouch)) {
				lastTouch = hit.point;
			}
		}
		
		//MOVEMENT PHASE
		if (Input.GetTouch (touchid).phase == TouchPhase.Moved ) // JUST FOR CHECKING ROTATION NOT REAL MOVEMENT
		{
			
			//MOVE
			if(fingerID==Input.GetTouch (touchid).fingerId){
				// The target updates only once the drag exceeds 0.6 px on either axis.
				if( (Input.GetTouch (touchid).deltaPosition.x > 0.6f) || (Input.GetTouch (touchid).deltaPosition.x < -0.6f) ||  (Input.GetTouch (touchid).deltaPosition.y > 0.6f) || (Input.GetTouch (touchid).deltaPosition.y < -0.6f) ) {
					isInMovement=true;
					cameraTouchesRay = the3DCamera.ScreenPointToRay (new Vector3 (Input.GetTouch (touchid).position.x, Input.GetTouch (touchid).position.y+screenPercentageY, 0));
					RaycastHit hit;
					if (Physics.Raycast (cameraTouchesRay, out hit, 250f, layerTouch)) {
						lastTouch = hit.point;
					}
				}
				
				//ROTATION
				if(Input.GetTouch(touchid).deltaPosition.x>1.5f){
					shipDirection=enumShipDirection.Right;
					RotationMovement (shipDirection);
				}if(Input.GetTouch(touchid).deltaPosition.x<-1.5f){
					shipDirection=enumShipDirection.Left;
					RotationMovement (shipDirection);
				}
			}
		}
		
		
		//RELEASED THE FINGER PHASE
		if (Input.GetTouch (touchid).phase == TouchPhase.Ended )
		{
			if(fingerID==Input.GetTouch (touchid).fingerId){
				fingerID = -1;
				isInMovement=false;
				// On release the target moves to the final touch point, so the inertia branch
				// glides the ship there.
				cameraTouchesRay = the3DCamera.ScreenPointToRay (new Vector3 (Input.GetTouch (touchid).position.x, Input.GetTouch (touchid).position.y+screenPercentageY, 0));
				RaycastHit hit;
				if (Physics.Raycast (cameraTouchesRay, out hit, 250f, layerTouch)) {
						lastTouch = hit.point;
				}
				
				shipDirection=enumShipDirection.None;
				
			}
		}
		
		//CANCELED IF YOU GO TO CONTROLS GRAVITAIONAL OR IF YOU CHANGE THE RIGIDBODY HEADING A WALL OR WHATEVER.
		if (Input.GetTouch (touchid).phase == TouchPhase.Canceled )
		{
			if(fingerID==Input.GetTouch (touchid).fingerId){
				fingerID = -1;
				isInMovement=false;
				cameraTouchesRay = the3DCamera.ScreenPointToRay (new Vector3 (Input.GetTouch (touchid).position.x, Input.GetTouch (touchid).position.y+screenPercentageY, 0));
				RaycastHit hit;
				if (Physics.Raycast (cameraTouchesRay, out hit, 250f, layerTouch)) {
					lastTouch = hit.point;
				}
				
				shipDirection=enumShipDirection.None;
			}
		}
		
	}


	//EXCLUSIVE TOUCH RELATIVE SCREEN CONTROLS ONLY

	private void RelativeControl(int touchid){	
		//INIT TOUCH
		if (Input.GetTouch (touchid).phase==TouchPhase.Began && fingerID==-1) {
			isInMovement=false;
			fingerID = Input.GetTouch (touchid).fingerId;
			shipDirection=enumShipDirection.None;
		}		
		
		//MOVEMENT PHASE
		if (Input.GetTouch (touchid).phase == TouchPhase.Moved ) // JUST FOR CHECKING ROTATION NOT REAL MOVEMENT
		{
			
			if(fingerID==Input.GetTouch (touchid).fingerId){
				float tempZ;
				if( (Input.GetTouch (touchid).deltaPosition.x > 1.5f) || (Input.GetTouch (touchid).deltaPosition.x < -1.5f) ) {
					
					isInMovement=true;
					
					tempZ=tr.position.z - Input.GetTouch (touchid).deltaPosition.x;	// D LEFT | A RIGHT , DIRECTION |  x IS DELTA !! NOT POSITION... LIKE I WAS ASKING
					tempZ=tr.position.z - Input.GetTouch (touchid).deltaPosition.x * 1.2f;
					
					// The target z is the current z minus 1.2 × delta x, because z grows to the
					// left. A delta x of 10 gives 12 units toward negative z.
					screenPosForRelativeControls.z=tempZ;
				
				}else{
					// Below 1.5 px the target equals the current position, so movement on this
					// axis stops.
					screenPosForRelativeControls.z= tr.position.z;
				}
						
				if( (Input.GetTouch (touchid).deltaPosition.y > 1.5f) || (Input.GetTouch (touchid).deltaPosition.y < -1.5f) ) {

					float tempX;
					
					isInMovement=true;
					
						tempX=tr.position.x + Input.GetTouch (touchid).deltaPosition.y * 1.2f;
						tempX=tr.position.x + Input.GetTouch (touchid).deltaPosition.y * 1.8f;	//DEBUG MODE !!! SENSITIVY CONTROLS TEST
					
						// The target x is the current x plus 1.8 × delta y. A delta y of 10 gives
						// 18 units.
						screenPosForRelativeControls.x=tempX;
				}else{
					screenPosForRelativeControls.x= tr.position.x;
				}
					
					
				// Y is pinned to the current height so SmoothDamp never moves the ship vertically.
				screenPosForRelativeControls.y= tr.position.y;	//we add it in the update, so the position of the ship never changes
					
				
				//ROTATION
				if(Input.GetTouch(touchid).deltaPosition.x>2){
					shipDirection=enumShipDirection.Right;
					RotationMovement (shipDirection);
				}if(Input.GetTouch(touchid).deltaPosition.x<-2){
					shipDirection=enumShipDirection.Left;
					RotationMovement (shipDirection);
				}
			}
		}
		
		
		//RELEASED OR CANCELED THE FINGER PHASE
		if (Input.GetTouch (touchid).phase == TouchPhase.Ended || Input.GetTouch (touchid).phase == TouchPhase.Canceled )
		{
			if(fingerID==Input.GetTouch (touchid).fingerId){
				fingerID = -1;
				isInMovement=false;
				shipDirection=enumShipDirection.None;
			}
		}
	}






	///These functions are here for a reason, because operations return nan/infinite results
	///use this only in Update Watch out
	// https://answers.unity.com/questions/334976/vector3-distance-behaving-strangely.html
	// https://answers.unity.com/questions/1514416/proper-placementcalculations-for-3d-objects.html
	private bool IsApproximately(float a, float b, float tolerance){
		// Strict comparison: a difference equal to the tolerance does not count.
		if( Mathf.Abs(a-b) < tolerance)
			return true;

		return false;
	}
	private void ClampPositionToSreenViewportTouchesControl(){
		// Only x is clamped, to [-13, 6.5]. Z is left unclamped in Touches mode.
		float clampOnX=Mathf.Clamp(tr.position.x,-13,6.5f);	// A&B LANDSCAPE RESOLUTIONS 
		float normalY=tr.position.y;
		float normalZ=tr.position.z;
		Vector3 clampPosition=new Vector3(clampOnX,normalY,normalZ);
		tr.position=clampPosition;
	}

	private void ClampPositionToSreenViewport () {
		
		Vector3 playerPosition	=	tr.position;
		
		// Distance between the camera and the object to assure we will always stay in the same plane if camera separation changes while here
		// ABS because is negative in script
		
		float camDistance = Mathf.Abs(the3DCamera.transform.InverseTransformPoint(playerPosition).z);
		

		// Margins are 5% at the left, right and bottom, and 15% at the top.
		Vector3 bottomLeft		= 	new Vector3 (0.05f, 	0.05f, 			camDistance);
		Vector3 bottomRight		= 	new Vector3 (0.95f, 	0.05f,			camDistance);
		Vector3 topLeft			= 	new Vector3 (0.05f, 	0.85f, 			camDistance);


		Vector3 p1Screen		= 	the3DCamera.ViewportToWorldPoint (bottomLeft);
		Vector3 p2Screen		= 	the3DCamera.ViewportToWorldPoint (bottomRight);
		Vector3 p3Screen		= 	the3DCamera.ViewportToWorldPoint (topLeft);

		Vector3 v1				= 	p3Screen - p1Screen;
		Vector3 v2				=	p2Screen - p1Screen;
		
		// Projects the offset onto both edges. A negative dot becomes 0, so the player cannot pass
		// the bottom-left corner.
		Vector3 v1proj			= 	Mathf.Max(0f,Vector3.Dot(playerPosition - p1Screen, v2)) / v2.sqrMagnitude * v2;	// SQR is faster than Magnitude
		Vector3 v2proj			= 	Mathf.Max(0f,Vector3.Dot(playerPosition - p1Screen, v1)) / v1.sqrMagnitude * v1;	//http://wiki.unity3d.com/index.php/3d_Math_functions
			
		// Each projection is capped at the full edge length. A player beyond the right edge gets a
		// ratio above 1, clamped to 1, and lands on the edge.
		v1proj					= 	Mathf.Clamp01 (v1proj.magnitude / v2.magnitude)	*	v2;
		v2proj					= 	Mathf.Clamp01 (v2proj.magnitude / v1.magnitude)	*	v1;
		
		// Y comes from the transform, not the projected point, so the ship's height is unchanged.
		Vector3 position=new Vector3(v1proj.x + v2proj.x + p1Screen.x, tr.position.y,v1proj.z + v2proj.z + p1Screen.z);	
		
		// Kinematic bodies are moved through the transform. Others are moved through rb.position
		// so the physics body carries the change.
		if(rb.isKinematic){
			tr.position=position;
		}else{
			rb.position=position;
		}
	}



	/// <summary>
	/// Lerp factor is 5 × deltaTime, about 0.083 per frame at 60 fps. None leaves the rotation
	/// untouched.
	/// </summary>
	private void RotationMovement(enumShipDirection theDirection){
		
		if(theDirection==enumShipDirection.Right){
			// X of the limits is the right roll angle and y is the left roll angle.
			childMesh.localRotation= Quaternion.Lerp(childMesh.localRotation, Quaternion.Euler(new Vector3(leftRightRotationLimit.x,0,0)), 5 * Time.deltaTime); //RoundAngleFloat				
		}else if(theDirection==enumShipDirection.Left){
			childMesh.localRotation= Quaternion.Lerp(childMesh.localRotation, Quaternion.Euler(new Vector3(leftRightRotationLimit.y,0,0)), 5 * Time.deltaTime); //RoundAngleFloat				
		}
	}
	
	private void RotationMovementWithJoystick(enumShipDirection theDirection){
		
		if(theDirection==enumShipDirection.Right){
			// Joystick and iCade roll faster, with a factor of 8 × deltaTime.
			childMesh.localRotation= Quaternion.Lerp(childMesh.localRotation, Quaternion.Euler(new Vector3(leftRightRotationLimit.x,0,0)), 8 * Time.deltaTime); //RoundAngleFloat				
		}else if(theDirection==enumShipDirection.Left){
			childMesh.localRotation= Quaternion.Lerp(childMesh.localRotation, Quaternion.Euler(new Vector3(leftRightRotationLimit.y,0,0)), 8 * Time.deltaTime); //RoundAngleFloat				
		}
	}


}

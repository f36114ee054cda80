/*
 * Drives a tank ground unit. Initialize arms five riders and starts a looping bob on Base. Each
 * frame, unless the game is paused or the tank is uninitialized, Update toggles the minimap tank
 * camera and waits out EntryDelay. It then runs a GroundUnitState machine that walks, fades the
 * dust and fires the cannon. Reaching Dead starts _DoCleanup, which sets isDead, disarms riders,
 * darkens the sprites through SetColor and drops Base; after that Update handles only the minimap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tank : GroundUnit
{
	public tk2dAnimatedSprite wheelsSprite;
	
	public tk2dAnimatedSprite dustSprite;
	
	public tk2dAnimatedSprite thrusterSprite;
	
	public tk2dAnimatedSprite cannonFireSprite;
	
	public tk2dAnimatedSprite cannonSprite;
	
	public tk2dSprite baseSprite;
	
	public Transform Base;
	
	public TankRider TopGun;
	
	public TankRider TopArcher;
	
	public TankRider SideGun;

	public TankRider Spitballers;
	
	public TankRider SideGrenadiers;
	
	public Camera renderCamera;
	
	private MinimapBar minimapBar;
	
	private bool isDead;
	
	private float deadDurationTimer;
	
	/// <summary>
	/// Sign of horizontal travel: with -1, walking lowers x by deltaTime*WalkingSpeed each frame.
	/// </summary>
	private float direction = -1;

	public override void Start()
	{
		base.Start();
		
		GameObject minimapBarGO = GameObject.Find("MinimapBar");
		if(minimapBarGO){
			minimapBar = minimapBarGO.GetComponent<MinimapBar>();
		}
	}
	
	/// <summary>
	/// The y argument is ignored; base gets GroundUnit.MaximumY - 0.0002f instead. Each rider's
	/// third argument is 2f*level, so level 3 passes 6.
	/// </summary>
	public override void Initialize(float y, int level, LevelAtmosphere weather, LevelSetting setting, GameSaveContainer gameSaveContainer)
	{
		this.level = level;
		
		SideGun.Activate(true, false, 2f*level);
		TopGun.Activate(true, false, 2f*level);
		TopArcher.Activate(true, false, 2f*level);
		
		Spitballers.Activate(true, false, 2f*level);
		SideGrenadiers.Activate(true, false, 2f*level);
				
		Activate(true);
		
		base.Initialize(GroundUnit.MaximumY -0.0002f, level, weather, setting, gameSaveContainer);
		
		// THEK BASE ANIMATION
		GameObject rotatingObject = Base.gameObject;
		Hashtable baseAnimation = new Hashtable();
		baseAnimation.Add("amount", new Vector3(0f, 0.01f, 0f));
		baseAnimation.Add("time", 0.5f);
		baseAnimation.Add("looptype", iTween.LoopType.pingPong);
		baseAnimation.Add("easetype", iTween.EaseType.linear);
		iTween.MoveBy(rotatingObject, baseAnimation);
	}

	/// <summary>
	/// CanAttackProjectile gates cannon fire in Update, so turning it off stops shots as well as
	/// switching the sprite.
	/// </summary>
	public void Activate(bool active)
	{
		if(active) {
			cannonSprite.Play("on");
		}
		else {
			cannonSprite.Play("off");
		}
		
		CanAttackProjectile = active;
	}
	
	public override void Update()
	{
		if (LevelManager.IsPaused) {
			return;
		}
		
		if(!IsInitialized) {
			return;
		}
		
		// Once dead, the minimap tank camera can show only during the first 10 seconds of
		// deadDurationTimer, under the same position test used while alive.
		if(isDead){
			deadDurationTimer += Time.deltaTime;
			if(minimapBar && deadDurationTimer < 10f){
				// Shown only while x < 3.7 and more than 2.5 units from the main camera: tank at 0
				// with camera at 3 gives 3 > 2.5, so it shows.
				if(transform.position.x < 3.7f){
					if(Mathf.Abs(transform.position.x- Camera.mainCamera.transform.position.x) > 2.5f){
						minimapBar.ShowTankCam(true);
					}
					else
						minimapBar.ShowTankCam(false);
				}
				else
					minimapBar.ShowTankCam(false);
			}
			else if(minimapBar)
				minimapBar.ShowTankCam(false);
			
			return;
		}
		else if(minimapBar){
			if(transform.position.x < 3.7f){
				if(Mathf.Abs(transform.position.x- Camera.mainCamera.transform.position.x) > 2.5f){
					minimapBar.ShowTankCam(true);
				}
				else
					minimapBar.ShowTankCam(false);
			}
			else
				minimapBar.ShowTankCam(false);
		}
		
		// Returning here skips the decrementor updates below, so attack and animation timers stay
		// frozen until entry ends.
		if(EntryDelay > 0) {
			EntryDelay -= Time.deltaTime;
			return;
		}
		
		UpdateTargets();
		
		RechargeHealth();
		
		CheckLevelState();
		// A won tank stays put, but the cannon can still fire below.
		if(GroundUnitState == GroundUnitState.Won) {
		}
		else if(GroundUnitState == GroundUnitState.TakingDamage) {
			if(wheelsSprite.clipId != wheelsSprite.GetClipIdByName("static")){
				wheelsSprite.Play("static");
			}
			
			if(thrusterSprite.clipId != thrusterSprite.GetClipIdByName("static")) {
				thrusterSprite.Play("static");
			}
			
			float dustAlpha = dustSprite.color.a;
			// Alpha falls 2 per second, so full dust fades in about half a second.
			if(dustAlpha > 0) {
				dustAlpha -= 2*Time.deltaTime;
			}
			dustSprite.color = new Color(1f,1f,1f,dustAlpha);
			
			if(takeDamageAnimationDelayDecrementor < 0) {
				GroundUnitState = GroundUnitState.Idle;
			}
		}
		else if(GroundUnitState == GroundUnitState.Attacking_Projectile) {
			if(attackAnimationDelayDecrementor < 0) {
				GroundUnitState = GroundUnitState.Idle;
			}
		}
		else if(GroundUnitState == GroundUnitState.Dead) {
			// _DoCleanup sets isDead before its first yield, so the next Update returns early and
			// this branch starts the coroutine once.
			ClearTargets();
			
			if(thrusterSprite.clipId != thrusterSprite.GetClipIdByName("static")) {
				thrusterSprite.Play("static");
			}
			
			if(wheelsSprite.clipId != wheelsSprite.GetClipIdByName("static")){
				wheelsSprite.Play("static");
			}
			AlignToGround();
			StartCoroutine(_DoCleanup());
		}
		else if(GroundUnitState == GroundUnitState.Walking) {
			if(wheelsSprite.clipId != wheelsSprite.GetClipIdByName("walk")) {
				wheelsSprite.Play("walk");
			}
			
			if(dustSprite.clipId != dustSprite.GetClipIdByName("walk")) {
				dustSprite.Play("walk");
			}
			
			if(thrusterSprite.clipId != thrusterSprite.GetClipIdByName("walk")) {
				thrusterSprite.Play("walk");
			}
			
			float dustAlpha = dustSprite.color.a;
			if(dustAlpha < 1) {
				dustAlpha += 2*Time.deltaTime;
			}
			dustSprite.color = new Color(1f,1f,1f,dustAlpha);
			
			transform.position = new Vector3(transform.position.x + Time.deltaTime*WalkingSpeed*direction, transform.position.y, transform.position.z);
			AlignToGround();
		}
		else {
			GroundUnitState = GroundUnitState.Walking;
		}
		
		if(CanAttackProjectile && ProjectileTarget != null) {
			// Fires only after attackDelayDecrementor has gone below zero.
			if(attackDelayDecrementor < 0) {
				AttackProjectile();
			}
		}
		
		// All timers tick after the state logic, so a negative value is seen on the following
		// frame.
		takeDamageAnimationDelayDecrementor -= Time.deltaTime;
		
		targetDelayDecrementor -= Time.deltaTime;
		attackDelayDecrementor -= Time.deltaTime;
		attackAnimationDelayDecrementor -= Time.deltaTime;
	}
	
	/// <summary>
	/// Plays the muzzle flash before the base attack.
	/// </summary>
	protected override void AttackProjectile()
	{
		cannonFireSprite.Play("attack");
		base.AttackProjectile();
	}
	
	private IEnumerator _DoCleanup()
	{
		isDead = true;
		SideGun.Activate(false, true, level);
		TopGun.Activate(false, true, level);
		TopArcher.Activate(false, true, level);
		
		Spitballers.Activate(false, true, level);
		SideGrenadiers.Activate(false, true, level);
		
		Destroy(cannonFireSprite.gameObject);
		Destroy(dustSprite.gameObject);
		
		// SetColor receives values from 1 to 0.3 over one second, leaving the hull sprites at 30%
		// grey with full alpha.
		GameObject rotatingObject = gameObject;
		Hashtable tweenArgs = new Hashtable();
		tweenArgs.Add("from", 1f);
		tweenArgs.Add("to", 0.3f);
		tweenArgs.Add("onupdate", "SetColor");
		tweenArgs.Add("easetype", iTween.EaseType.linear);
		tweenArgs.Add("time", 1f);
		
		iTween.ValueTo(rotatingObject, tweenArgs);
		
		// Base rises 0.1 while tilting, then after 0.5 seconds sinks 0.2, ending 0.1 below where
		// it started.
		rotatingObject = Base.gameObject;
		tweenArgs = new Hashtable();
		tweenArgs.Add("amount", new Vector3(0f, 0.1f, 0));
		tweenArgs.Add("easetype", iTween.EaseType.easeOutSine);
		tweenArgs.Add("time", 0.5f);
		iTween.MoveBy(rotatingObject, tweenArgs);
		
		rotatingObject = Base.gameObject;
		tweenArgs = new Hashtable();
		tweenArgs.Add("amount", new Vector3(0f, 0, 0.01f));
		tweenArgs.Add("easetype", iTween.EaseType.easeOutSine);
		tweenArgs.Add("time", 0.5f);
		iTween.RotateBy(rotatingObject, tweenArgs);
		
		yield return new WaitForSeconds(.5f);
		
		rotatingObject = this.Base.gameObject;
		tweenArgs = new Hashtable();
		tweenArgs.Add("amount", new Vector3(0f, -.2f, 0));
		tweenArgs.Add("easetype", iTween.EaseType.easeInSine);
		tweenArgs.Add("time", .5f);
		iTween.MoveBy(rotatingObject, tweenArgs);
	}
	
	/// <summary>
	/// Multiplies RGB of the four hull sprites by a and keeps them opaque; called by the death
	/// color tween.
	/// </summary>
	public void SetColor(float a)
	{
		wheelsSprite.color = new Color(a, a, a, 1f);
		thrusterSprite.color = new Color(a, a, a, 1f);
		cannonSprite.color = new Color(a, a, a, 1f);
		baseSprite.color = new Color(a, a, a, 1f);
	}
}

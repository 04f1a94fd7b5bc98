using UnityEngine;

/// <summary>
/// Base hazard driven by an Idle/Move/Turn mode controller. Subclasses change behaviour only
/// through the virtual hooks, whose defaults give a mover that never turns or bobs.
/// </summary>
public class Enemy : GamePoolObject {
    #region Logic Modes

    public enum EnemyMode {
        Idle,
        Move,
        Turn
    }

    #endregion // Logic Modes

    #region Type

    public enum EnemyType {
        None,
        Jellyfish,
        Eel,
        Crab,
        Mine,
        AnglerFish
    }

    #endregion // Type

    private LogicControllerBase logicController = new LogicControllerBase();
    
    protected Vector3 spawnPos = Vector3.zero;
    protected Vector3 localSpawnPos = Vector3.zero;
    protected Vector3 localSpawnRot = Vector3.zero;
    float moveSpanMin = 0.0f;
    float moveSpanMax = 0.0f;
    bool moveSpanMinCollision = false;
    bool moveSpanMaxCollision = false;
    Vector3 posDelta = Vector3.zero;
    Vector3 rotDelta = Vector3.zero;
    bool posDirty = false;
    bool rotDirty = false;
    float timer = 0.0f;
    int direction = 0;
    Vector3 velocity = Vector3.zero;
    bool collision = false;
    bool panicAvoid = false;
    int panicAvoidDirection = 0;
    float panicAvoidSpanOverlapTimer = 0f;
    int panicAvoidSpanOverlapDirection = 0;
    float bobTimer = 0.0f;

    float maxMoveSpeed = 2.0f;
    float maxDistanceFromSpawnPoint = 2.0f;
    public VFXPrefabInfo.VFXPrefabType killVFXType;
    public string killSFXName = null;

	// Player avoidance
	float panicAvoidOverlap = 2.3f;				// on y-axis, the amount the player needs to be overlapping the enemy, before the evasion logic kicks in
	float panicAvoidRadius = 12.0f;				// radius of the evasion behaviour. it is squared and compared against the squared distance, which avoids calculating the sqrt of the vector length
	float panicAvoidSpeedScalar = 3.0f;
	float panicAvoidSpanOverlapMaxTimer = 0.5f;
	float panicAvoidSpanScalar = 1.0f;

	// Bobbing
	float bobSpeed = 0.2f;

	float bobScalarPos = 0.1f;
	float bobScalarRot = 10.0f;

    void Start () 
    {
        
    }

    public override void PoolActivate () 
    {
        base.PoolActivate();

        // Registration runs once per instance, the first time it is pooled, while no mode has been
        // set yet. Later reactivations reuse the registered modes.
        if (logicController.CurrentMode == -1)
        {
            RegisterLogicModes();
        }
        
        SetMode(EnemyMode.Idle);

        timer = 0.0f;
        direction = InitialDirection();
        velocity = Vector3.zero;
        collision = false;

        panicAvoid = false;
        panicAvoidSpanOverlapTimer = 0f;
        panicAvoidSpanScalar = 1f;

        // A random bob phase keeps enemies spawned together from bobbing in sync.
        bobTimer = ZALVATIA.Rand.RandomFloat(0.0f, 1.0f);
        
        InitialiseSpecific();
    }

    void RegisterLogicModes()
    {
        logicController.RegisterLogicMode((int) EnemyMode.Idle, new LogicModeBase.BeginDelegate(Idle_Begin), new LogicModeBase.UpdateDelegate(Idle_Update),new LogicModeBase.EndDelegate(Idle_End),null);
        logicController.RegisterLogicMode((int) EnemyMode.Move, new LogicModeBase.BeginDelegate(Move_Begin), new LogicModeBase.UpdateDelegate(Move_Update),new LogicModeBase.EndDelegate(Move_End),null);
        logicController.RegisterLogicMode((int) EnemyMode.Turn, new LogicModeBase.BeginDelegate(Turn_Begin), new LogicModeBase.UpdateDelegate(Turn_Update),new LogicModeBase.EndDelegate(Turn_End),null);
    }

    public void SetMode(EnemyMode mode)
    {
        logicController.SetLogicMode((int) mode);
    }
    
    public EnemyMode GetMode()
    {   
        return (EnemyMode) logicController.GetLogicMode();
    }

	/// <summary>
	/// Bob, subclass and avoidance logic run before the mode update, so the mode code sees this
	/// frame's panic state. The transform is written only at the end, from the spawn pose plus the
	/// summed deltas.
	/// </summary>
	void Update()
	{
        // Clear existing transforms
        posDelta = Vector3.zero;
        rotDelta = Vector3.zero;
        posDirty = false;
        rotDirty = false;

        // Run logic
        UpdateBob();
        UpdateSpecific();
        UpdatePanicAvoid();

        // Update logic
        logicController.UpdateController();

        // Update the transform if required
        if (posDirty == true) {
            // The position is absolute from the local spawn point, so deltas never accumulate
            // across frames.
            transform.localPosition = localSpawnPos + posDelta;
        }

        if (rotDirty == true) {
            transform.localRotation = Quaternion.Euler(localSpawnRot + rotDelta);
        }
    }

    // updates any panic avoid timers
	public void UpdatePanicAvoid()
	{
		// update the overlap timer if needed
		if (panicAvoidSpanOverlapTimer > 0f) panicAvoidSpanOverlapTimer -= Time.deltaTime;

		// doesn't react if it can't move
		if (!CanMove()) return;

		// if the player does not exist yet, don't enable evasion
		Player player = GameController.Instance.GetPlayer();
		if (player == null) return;

		// if the player is not currently a human girl, then no evasion
		ShopItemInfo info = player.GetCostume();
		if (info == null) return;
        // Evasion applies only while the player wears the girl costume. Any other costume leaves
        // earlier panic state unchanged.
        switch (info.itemID)
        {
            case Shop.ItemID.CostumeGirl: break;
            default: return;
        };

        //
        // Now, update control variables for evasion
        // 

        // first check to see if the player is below them
		Vector3 delta = player.transform.position - transform.position;
		// A player more than the overlap amount below the enemy cancels evasion. Leaving the
		// radius does not cancel it.
		if (delta.y < -panicAvoidOverlap) {
			panicAvoid = false;
			return;
		}

		// check to see if the player is within the radius of evasion
		float dot = delta.sqrMagnitude;
		float r = panicAvoidRadius * panicAvoidRadius;
		// Squared lengths are compared. With a radius of 12, the limit is 144.
		if (dot > r) {
			return;
		}
		panicAvoid = true;

		// evasion logic to determine the direction of post-routine behaviour (in this case, which way the enemy will continue travelling because it has 'turned' to us)
		if (delta.x < 0.0f) {
			panicAvoidDirection = 1;
		} else {
			panicAvoidDirection = -1;
		}

		// If at least one end of the span is free, the span is widened so fleeing has room. With
		// the default distance of 2 and a scalar of 5, the required span is 20. A collided end
		// stays fixed, and the widening grows from the other end.
		if (moveSpanMinCollision == false || moveSpanMaxCollision == false) {
			float span = moveSpanMax - moveSpanMin;
			float requiredSpan = maxDistanceFromSpawnPoint * 2f * panicAvoidSpanScalar;
			if (span < requiredSpan) {
				if (moveSpanMinCollision == true) {
					moveSpanMax = moveSpanMin + requiredSpan;
				} else if (moveSpanMaxCollision == true) {
					moveSpanMin = moveSpanMax - requiredSpan;
				} else {
					float midpoint = (moveSpanMin + moveSpanMax) * 0.5f;
					moveSpanMin = midpoint - requiredSpan * 0.5f;
					moveSpanMax = midpoint + requiredSpan * 0.5f;
				}
			}
		}

		// if we are not checking for an overlap, then figure out if we are at the ends to activate the check.
		if (panicAvoidSpanOverlapTimer <= 0f) {
			// The collar is 5% of the span. For a span of 20, that is 1 unit at each end.
			float collar = (moveSpanMax - moveSpanMin) * 0.05f;
			bool atMinSpan = transform.position.x <= moveSpanMin + collar;
			bool atMaxSpan = transform.position.x >= moveSpanMax - collar;
			// When cornered at the end it is fleeing toward while overlapping the player on x, it
			// reverses for the overlap time and slips past instead of pinning against the wall.
			if (panicAvoidDirection < 0 && atMinSpan || panicAvoidDirection > 0 && atMaxSpan) {
				float myHalfWidth = CollisionWidth() * 0.5f;
				float myMin = transform.position.x - myHalfWidth;
				float myMax = transform.position.x + myHalfWidth;
				float playerHalfWidth = player.CollisionWidth() * 0.5f;
				float playerMin = player.transform.position.x - playerHalfWidth;
				float playerMax = player.transform.position.x + playerHalfWidth;
				bool noOverlap1 = (playerMin < myMin && playerMax < myMin);
				bool noOverlap2 = (playerMin > myMax && playerMax > myMax);
				if (noOverlap1 == false && noOverlap2 == false) {
					panicAvoidSpanOverlapTimer = panicAvoidSpanOverlapMaxTimer;
					panicAvoidSpanOverlapDirection = -panicAvoidDirection;
				}
			}
		}

		// if we are checking for an overlap, update the post-routine behaviour
		if (panicAvoidSpanOverlapTimer > 0f) {
			panicAvoidDirection = panicAvoidSpanOverlapDirection;
		}
	}


    public void UpdateBob()
    {
        // Check if we can bob or rotate
        bool canBobPos = CanBobPos();
        bool canBobRot = CanBobRot();

        if ((canBobPos == false) && (canBobRot == false)) {
            return;
        }

        // Update our the bobbing timer
        bobTimer += Time.deltaTime*bobSpeed;
        // Only the fractional part of the timer is kept, so the phase stays in 0..1. At a speed of
        // 0.2, one bob cycle takes 5 seconds.
        float timer_var = bobTimer - Mathf.Floor(bobTimer);

        // Update the delta
        if (canBobPos) {
            Vector3 bob = Vector3.zero;
            // The sideways sway is a tenth of the vertical bob.
            bob.x = Mathf.Sin(timer_var * ZALVATIA.Math.TWOPI)*bobScalarPos*0.1f;
            bob.y = Mathf.Cos(timer_var * ZALVATIA.Math.TWOPI)*bobScalarPos;
            bob.z = 0f;
            posDelta += bob;
            posDirty = true;
        }

        if (canBobRot) {
            Vector3 rot = Vector3.zero;
            rot.x = Mathf.Sin(timer_var * ZALVATIA.Math.TWOPI)*bobScalarRot;
            rot.y = Mathf.Cos(timer_var * ZALVATIA.Math.TWOPI)*bobScalarRot;
            rot.z = 0f;
            rotDelta += rot;
            rotDirty = true;
        }
    }

    void FixedUpdate()
    {
        if (rigidbody != null) {
            // Compute velocity error
            Vector3 velError = Time.deltaTime != 0.0f ? (velocity - rigidbody.velocity) / Time.deltaTime : Vector3.zero;

            // Overcome the rigidbodies velocity with an accleration force
            rigidbody.AddForce(velError, ForceMode.Acceleration);
        }
    }

	// when objects collide, check to see if it's the player, because if so, we're dead (in a bad way!!!)
    void OnCollisionEnter(Collision collision)
    {
        // Span detection runs before the player check, so contacts with the player can also stop
        // movement.
        DetectCollisionInMoveDir(collision);

        if (collision.gameObject == null) {
            return;
        }

        // Check if we hit the player
        if (collision.gameObject.tag == "Player") {
            Player player = GameController.Instance.GetPlayer();
            if (player != null) {
                player.OnDeadlyCollision(gameObject);
            }
        }
    }

    void OnCollisionStay(Collision collision)
    {
        DetectCollisionInMoveDir(collision);
    }

	// Just the code necessary to determine if we've hit a log in the ocean.
    public void DetectCollisionInMoveDir(Collision collision)
    {
        // Early out
        if (!CanMove()) { return; }
        // Only the first forward contact per move counts. Move_Begin clears the flag.
        if (this.collision == true) { return; }

        // Only need to check when we are moving
        if (GetMode() != EnemyMode.Move) { return; }

        // Compute the direction we are moving in
        Vector3 moveDir = new Vector3(direction, 0.0f, 0.0f);
        // Loop through the contact points
        foreach (ContactPoint contact in collision.contacts) {
            Vector3 hitDelta = contact.point - transform.position;
            // Only contacts ahead in the direction of travel count. Contacts behind or beside do
            // not stop movement.
            if ((Vector3.Dot(hitDelta, moveDir) > 0)) {
                // We hit something
                this.collision = true;

                // Objects on layer 8 and other enemies leave our span untouched
                bool ignoreForSpan = false;
                if (collision.gameObject != null) {
                    bool isFg3Layer = collision.gameObject.layer == 8;
                    bool isEnemy = collision.gameObject.GetComponent<Enemy>() != null;
                    ignoreForSpan = isFg3Layer || isEnemy;
                }

                // Layer 8 objects and other enemies stop this move but leave the span limits
                // unchanged.
                if (ignoreForSpan == false) {
                    if (direction > 0) {
                        // Set our maximum span
                        moveSpanMax = transform.position.x;
                        moveSpanMaxCollision = true;
                    } else {
                        // Set our minimum span
                        moveSpanMin = transform.position.x;
                        moveSpanMinCollision = true;
                    }
                }
            }
        }
    }

	/// <summary>
	/// Must be called after positioning. It sets the span to the spawn x plus or minus the max
	/// distance and clears any collision limits.
	/// </summary>
	public void SetSpawnPos(float panicAvoidSpanScalar = 1.0f)
    {
        spawnPos = transform.position;
        localSpawnPos = transform.localPosition;
        localSpawnRot = transform.localRotation.eulerAngles;
        moveSpanMin = spawnPos.x - maxDistanceFromSpawnPoint;
        moveSpanMax = spawnPos.x + maxDistanceFromSpawnPoint;
        moveSpanMinCollision = false;
        moveSpanMaxCollision = false;
        this.panicAvoidSpanScalar = panicAvoidSpanScalar;
    }
    
    public virtual EnemyType GetEnemyType()
    {
        return EnemyType.None;
    }

    virtual protected int InitialDirection()
    {
        return 1;
    }
    
    virtual protected bool CanMove()
    {   
        return true;
    }

    virtual protected bool CanTurn()
    {   
        return false;
    }

    virtual public bool IsCollectable()
    {
        return true;
    }

    virtual protected float CollisionWidth()
    {
        return 0.0f;
    }
    
    virtual public float PlatformOffset()
    {
        return 0.5f;
    }

    virtual protected void InitialiseSpecific()
    {
        // Override
    }
    
    virtual protected void UpdateSpecific()
    {
        // Override
    }
    
    virtual protected bool CanBobPos()
    {
        return false;
    }
    
    virtual protected bool CanBobRot()
    {
        return false;
    }
    
    virtual protected float TurnBias()
    {
        return 0.0f;
    }


    //
    // Idle Mode
    //
    
    public void Idle_Begin(int PrevMode)
    {
        // The enemy waits 2 to 3 seconds, unless panic makes it leave at once.
        timer = ZALVATIA.Rand.RandomFloat(2.0f, 3.0f);
        velocity = Vector3.zero;
    }
    
    public void Idle_Update()
    {
        if (!CanMove()) { return; }

        timer -= Time.deltaTime;

        if ((timer < 0.0f) || (panicAvoid == true)) {
            // Pick a direction to face
            int faceDir;
            if (panicAvoid == true) {
                faceDir = panicAvoidDirection;
            } else if (collision) {
                // Direction is flipped
                faceDir = -direction;
            } else {
                // Compute current midpoint
                float midPoint = 0.5f * (moveSpanMin + moveSpanMax);

                // Compute difference between current position and mid point
                float diff = transform.position.x - midPoint;
                // Near the midpoint, within 0.01, the direction is a coin flip. Otherwise it heads
                // back toward the middle.
                if (Mathf.Abs(diff) < 0.01f) {
                    // Pick a random direction
                    faceDir = ZALVATIA.Rand.RandomInt(10) < 5 ? 1 : -1;
                } else if (diff < 0.0f) {
                    // We moved left, so face right
                    faceDir = 1;
                } else {
                    // We moved right, so face left
                    faceDir = -1;
                }
            }

            // Check if we need to turn
            if (CanTurn() == true && faceDir != direction) {
                SetMode(EnemyMode.Turn);
            } else {
                // We're facing the correct way, so just go
                direction = faceDir;
                SetMode(EnemyMode.Move);
            }
        }
    }
    
    public void Idle_End(int NextMode)
    {

    }

    //
    // Move Mode
    //
    
    public void Move_Begin(int PrevMode)
    {
        // Each move lasts at most 2 to 4 seconds.
        timer = ZALVATIA.Rand.RandomFloat(2.0f, 4.0f);
        collision = false;
    }
    
    public void Move_Update()
    {
        bool stop = collision;

        float speed = direction * maxMoveSpeed;
		if (panicAvoid) {
			speed *= panicAvoidSpeedScalar;
			// Facing away from the flee direction ends the move, so Idle can pick the panic
			// direction.
			if (direction != panicAvoidDirection) {
				stop = true;
			}
		}
        velocity = new Vector3(speed, 0.0f, 0.0f);

        // Only the edge ahead is checked. Starting outside the span behind the enemy does not stop
        // it.
        if (direction > 0) {
            // Check if we reached our span
            if (transform.position.x > moveSpanMax) {
                stop = true;
            }
        } else {
            // Check if we reached our span
            if (transform.position.x < moveSpanMin) {
                stop = true;
            }
        }
        
        timer -= Time.deltaTime;
        if (timer < 0.0f) {
            // Time ran out
            stop = true;
        }

        if (stop == true) {
            SetMode(EnemyMode.Idle);
        }
    }
    
    public void Move_End(int NextMode)
    {

    }

    //
    // Turn Mode
    //
    
    public void Turn_Begin(int PrevMode)
    {
        timer = 0.0f;
    }
    
    public void Turn_Update()
    {
        // Compute rot A and B
        float turnBias = TurnBias();
        // The facing angles sit 180 degrees apart, shifted by the bias. A bias of 25 gives 335 and
        // 205 degrees.
        float rotA = -turnBias;
        float rotB = 180.0f + turnBias;

        if (rotA < 0.0f) {
            rotA += 360.0f;
        }
        if (rotB < 0.0f) {
            rotB += 360.0f;
        }

        float fromRot;
        float toRot;
        if (direction > 0) {
            fromRot = rotA;
            toRot = rotB;
        } else {
            fromRot = rotB;
            toRot = rotA;
        }

		var addTime = Time.deltaTime;
		// Panic makes the turn ten times faster, about 0.1 seconds instead of 1 second.
		if (panicAvoid) addTime *= 10.0f;
		timer += addTime;

		// Completed turn
		if (timer >= 1.0f) {
            // The turn is stored in the spawn rotation, so the new facing persists after turning
            // ends.
            localSpawnRot.y = toRot;
            direction = -direction;
            SetMode(EnemyMode.Move);
        } else {
            // Lerp between the rots
            localSpawnRot.y = Mathf.Lerp(fromRot, toRot, timer);
        }

        // Mark rotation as dirty
        rotDirty = true;
    }
    
    public void Turn_End(int NextMode)
    {

    }
	
}

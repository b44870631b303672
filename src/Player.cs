/*
 * Drives the jumping character: normal and super jumps are LeanTween vertical moves, and between
 * tweens FixedUpdate applies its own smoothed fall. Each fixed step does one of three things:
 * nothing (socket), a stuck check (pachinko, where the Rigidbody moves it), or a forward raycast
 * for bumpers, a death check against the camera and the fall. Collisions are routed by tag to
 * handlers that choose a jump, a combo super jump, a knock-back, a bumper break or a pachinko
 * launch. Powerups are recorded by ApplyPowerup and used in Start, Die and the bad-bumper handler,
 * and game moments are announced through static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Core.HyperEngine;
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Gameplay;
using UnityEngine;

public class Player : HyperBehaviour<JumpPoleConfig>
{
    /// <summary>
    /// ApplyConfiguration overwrites jumpHeight and jumpTime, as well as superjumpHeight and
    /// comboLevelToSuperjump, from Config during awake, so inspector values for these four do not
    /// survive.
    /// </summary>
    public float jumpHeight = 6;
    public float jumpTime = 0.5f;
    /// <summary>
    /// Each unit of comboFactor adds this much jump height, and badBumperForceMultiplier scales the
    /// knock-back value that the fall code adds every step.
    /// </summary>
    public float comboForceMultiplier = 3f;
    public float badBumperForceMultiplier = 2f;

    private float superjumpHeight = 30f;
    /// <summary>
    /// Compared for equality against the integer streak count in HandleBumper, so only whole values
    /// can ever match.
    /// </summary>
    private float comboLevelToSuperjump = 10;

    /// <summary>
    /// Static, so listeners subscribe without a Player reference; Bump carries the current streak
    /// count.
    /// </summary>
    public static event Action<int> Bump;
    public static event Action RegularJump;
    public static event Action DidBadBump;
    public static event Action DidSuperJump;
    public static event Action PlayerDied;
    public static event Action<PowerUps.PowerUpTypes> PowerupTriggered;
    public static event Action HelmetOn;
    
    [HideInInspector] public Collider PlayerCollider;
    public AnimationCurve jumpCurve;
    public AnimationCurve superJumpCurve;
    public AnimationCurve badJumpCurve;

    public static Player instance;
    public Rigidbody Rigidbody => _rb;

    [SerializeField] private Shakeable shake;
    [SerializeField] private ParticleSystem superjumpParticles;
    [SerializeField] private ParticleSystem _deathParticles;
    [SerializeField] private ParticleSystem _reviveParticles;

    [SerializeField] private GameObject _wingsHolder;

    /// <summary>
    /// Vertical movement per fixed step, negative while falling; a negative value is what enables
    /// the bumper raycast.
    /// </summary>
    private float yMomentum;
    private float lastY;
    /// <summary>
    /// Set by the last regular bumper hit and reused by every later Jump until the next hit changes
    /// it.
    /// </summary>
    private float comboFactor;
    /// <summary>
    /// Holds up to five distinct rounded bumper heights, oldest first.
    /// </summary>
    private List<int> _bumpersMemory;
    private Rigidbody _rb;
    /// <summary>
    /// SmoothDamp velocity for the fall, seeded from the tween's motion and from the knock-back
    /// tween.
    /// </summary>
    private float mumentumVel;
    /// <summary>
    /// Countdown of consecutive motionless physics steps in pachinko mode; reset to 10.
    /// </summary>
    private int _stuckAmount = 10;

    public SegmentsCreator pole;
    [SerializeField] private LayerMask _collisionLayerMask;
    /// <summary>
    /// Countdown of consecutive fixed steps spent below the camera threshold; reset to 10.
    /// </summary>
    private int _deadAmount = 10;
    public bool isDead;
    private bool isInSuperJump;
    private bool _isInPachinko;
    private bool _isInvinsible;
    private bool _isInSocket;
    /// <summary>
    /// True during the first half of a super jump; any bumper hit in that window is broken instead
    /// of bounced on.
    /// </summary>
    private bool breaker;
    /// <summary>
    /// Blocks death, collision handling and the bumper raycast until the wings sequence finishes.
    /// </summary>
    private bool _isReviving;

    private bool _activeSecondChance;
    private bool _activeRedsBreaker;
    private bool _activeHyperJump;
    
    public bool IsInvinsible => _isInvinsible;
    public bool IsInPachinko => _isInPachinko;

    /// <summary>
    /// Shared by the raycast, which uses it for the last step's displacement, and by the stuck
    /// check.
    /// </summary>
    private Vector3 _lastPos;
    private int streakJumps;

    /// <summary>
    /// Extra height added on each fall step; the knock-back tween decays it to zero.
    /// </summary>
    private float badJumpFactor;
    /// <summary>
    /// Collisions are ignored until Start has chosen the first jump.
    /// </summary>
    private bool _isInitialized;

    protected override void OnHyperAwake()
    {
        instance = this;
        PlayerCollider = GetComponent<Collider>();
        _rb = GetComponent<Rigidbody>();
        lastY = transform.position.y;
        _bumpersMemory = new List<int>();
        isDead = false;
        // Runs last in awake, so configuration values are in place before Start makes the first
        // jump.
        ApplyConfiguration();
    }

    private void Start()
    {
        // Powerups applied between awake and Start take effect here; the hyper jump is one-shot
        // and is cleared once it has been used.
        CheckForActivePowerups();

        if (_activeHyperJump)
        {
            SuperJump();
            _activeHyperJump = false;
        }
        else
        {
            Jump(1f);
        }

        _isInitialized = true;
    }

    /// <summary>
    /// Re-raises HelmetOn so a newly chosen character also shows the helmet while RedsBreaker is
    /// active; ChangedCharacter does the same.
    /// </summary>
    public void CharacterGotChanged()
    {
        if (_activeRedsBreaker)
        {
            AnimationUtils.SafeInvoke(HelmetOn);
        }
    }

    private void CheckForActivePowerups()
    {
        if (_activeHyperJump)
        {
            PowerupTriggered.Invoke(PowerUps.PowerUpTypes.HyperJump);
        }

        if (_activeRedsBreaker)
        {
            AnimationUtils.SafeInvoke(HelmetOn);
            PowerupTriggered.Invoke(PowerUps.PowerUpTypes.RedsBreaker);
        }
    }

    public void ResetPlayer()
    {
        isDead = _isInPachinko = _isInvinsible = _isInSocket = false;
        // Re-freezes the Rigidbody that SetPachinko loosened, so position is again driven only by
        // the tweens and the fall code.
        _rb.constraints = RigidbodyConstraints.FreezeAll;
        yMomentum = 0f;
        Jump(1f);
    }

    /// <summary>
    /// Only records flags: HyperJump is used in Start, SecondChance in Die, and RedsBreaker in
    /// HandleBadBumper; other types change nothing.
    /// </summary>
    public void ApplyPowerup(PowerUps.PowerUpTypes powerup)
    {
        switch (powerup)
        {
            case PowerUps.PowerUpTypes.SecondChance:
                _activeSecondChance = true; 
                return;
            case PowerUps.PowerUpTypes.HyperJump:
                _activeHyperJump = true;
                return;
            case PowerUps.PowerUpTypes.RedsBreaker:
                _activeRedsBreaker = true;
                return;
        }
    }

    /// <summary>
    /// Once set, FixedUpdate returns immediately and the player neither falls nor dies; ResetPlayer
    /// clears it.
    /// </summary>
    public void SetInSocket()
    {
        _isInSocket = true;
    }

    void FixedUpdate()
    {
        if (_isInSocket) return;

        if (IsInPachinko)
        {
            CheckIfStuck();
            return;
        }
        
        // The raycast runs before the fall, so it tests the movement of the previous step.
        TryDetectCollisionBetweenFrames();
        TestForDeath();
        
        CalculateFalling();
    }

    private void CalculateFalling()
    {
        // While a jump tween runs, only the momentum is measured, so that once the tween ends
        // SmoothDamp carries on from the tween's speed.
        if (LeanTween.isTweening(gameObject))
        {
            CalculateMumentum();
            return;
        }

        // Momentum eases toward -4; at -4 with a 0.02 s fixed step the player drops 4 × 30 × 0.02
        // = 2.4 units per step, plus badJumpFactor.
        yMomentum = Mathf.SmoothDamp(yMomentum, -4f, ref mumentumVel, 0.3f);

        var height = transform.position.y + yMomentum * 30f * Time.fixedDeltaTime + badJumpFactor;

        transform.position = new Vector3(transform.position.x, height, transform.position.z);
    }

    private void TestForDeath()
    {
        // Death needs 10 consecutive fixed steps below camera height + 3; one step above it, or
        // invincibility, restores the full count.
        if (!IsInvinsible && transform.position.y < Camera.main.transform.position.y + 3f)
        {
            _deadAmount--;
            if (_deadAmount <= 0)
            {
                Die();
            }
        }
        else
        {
            _deadAmount = 10;
        }
    }

    private void CheckIfStuck()
    {
        // Counting 10 down to -1 takes 11 consecutive steps of moving less than 0.05; then a Jump
        // (with the current combo bonus) frees the player and the count restarts.
        if (Vector3.Distance(_lastPos, transform.position) < 0.05f)
        {
            _stuckAmount--;
            if (_stuckAmount < 0)
            {
                Jump();
                _stuckAmount = 10;
            }
        }
        else
        {
            _stuckAmount = 10;
        }

        _lastPos = transform.position;
    }

    private void TryDetectCollisionBetweenFrames()
    {
        if (_isInPachinko || isInSuperJump || isDead || _isReviving)
            return;

        // Rising or resting skips the ray and only tracks position.
        if (yMomentum >= 0)
        {
            _lastPos = transform.position;
            return;
        }

        // The ray starts at the current position and continues along the last step's displacement
        // for that step's length, catching a bumper the next step would pass through.
        var ray = new Ray(transform.position, transform.position - _lastPos);

        Debug.DrawRay(ray.origin, ray.direction, Color.red, 0.1f);
        
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit,(_lastPos - transform.position).magnitude, _collisionLayerMask))
        {
            // Lands on the rounded bumper height plus one unit; for example, a collider at y 19.6
            // rounds to 20 and the player is placed at 21.
            var hitY = Mathf.RoundToInt(hit.collider.transform.position.y);

            LeanTween.cancel(gameObject);
            transform.position = new Vector3(transform.position.x, hitY, transform.position.z) + Vector3.up * 1f;
                
            switch (hit.collider.gameObject.tag)
            {
                // Only regular bumpers bounce here; on the other tags the fall simply stops and
                // their collision handlers react.
                case "Bumper":
                    Jump();
                    break;
                case "Bad Bumper":
                    break;
                case "Gold Bumper":
                    break;
            }
            
            // Zero momentum also makes the next step skip the ray, because the check needs
            // strictly negative momentum.
            yMomentum = 0f;
        }

        _lastPos = transform.position;
    }

    private void CalculateMumentum()
    {
        yMomentum = transform.position.y - lastY;
        lastY = transform.position.y;
        // Converts the per-step displacement into a velocity for SmoothDamp, so the fall continues
        // smoothly when the tween ends.
        mumentumVel = yMomentum * 50;
    }

    public void SetInvinsible()
    {
        _isInvinsible = true;
    }

    /// <summary>
    /// Unlike Jump, this does not refuse to run during an ongoing super jump; it replaces whatever
    /// tween is running.
    /// </summary>
    private void SuperJump()
    {
        if (isDead)
            return;

        breaker = isInSuperJump = true;
        superjumpParticles.Play();

        if (LeanTween.isTweening(gameObject))
        {
            LeanTween.cancel(gameObject);
        }

        var height = transform.position.y + superjumpHeight;
        // With jumpTime 0.5 the rise lasts 1 s, the breaker ends at 0.5 s and the super jump flag
        // at 0.6 s (real time).
        var time = jumpTime * 2;
        LeanTween.moveY(gameObject, height, time).setEase(superJumpCurve);
        StartCoroutine(StopSuperJump(time * 0.6f));
        StartCoroutine(StopBreaker(time * 0.5f));

        DidSuperJump();
    }

    private IEnumerator StopSuperJump(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        isInSuperJump = false;
        yMomentum = 0f;
        superjumpParticles.Stop();

        // With that same 1 s rise, the helper bumper is requested 0.27 s after the flag clears.
        yield return new WaitForSecondsRealtime(delay * 0.45f);

        if (!IsInvinsible)
        {
            SummonHelperBumper();
        }
    }

    private void SummonHelperBumper()
    {
        // Nothing is created when no visible segment is returned; the bumper goes five units below
        // the player.
        var seg = pole.GetSomeVisibleSegment();

        if (seg != null)
        {
            seg.CreateHelperBumperAtHeight(transform.position.y - 5f);
        }
    }

    private void CreateGreenBumperAtPos(Vector3 pos, Quaternion rotation)
    {
        var seg = pole.GetSomeVisibleSegment();

        if (seg != null)
        {
            seg.CreateBumperAtWorldPosition(pos, rotation);
        }
    }

    private IEnumerator StopBreaker(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        breaker = false;
    }

    public void DebugSuperjump()
    {
        SuperJump();
    }
    
    private void Jump(float heightMultiplier = 1f)
    {
        if (isDead || isInSuperJump)
            return;
            
        if (LeanTween.isTweening(gameObject))
        {
            LeanTween.cancel(gameObject);
        }
        
        // Example: y 10, jumpHeight 6, comboFactor 0.4 and multiplier 3 give 17.2, which rounds to
        // 17, so jump peaks land on whole-unit heights.
        var height = transform.position.y + jumpHeight + (comboFactor * comboForceMultiplier);
        height = Mathf.Round(height);
        
        // The multiplier scales both the absolute target height and the duration; every call here
        // passes 1 or uses the default.
        LeanTween.moveY(gameObject, height * heightMultiplier, jumpTime * heightMultiplier).setEase(jumpCurve);
        DeviceVibration.Vibrate(0.2f);
    }

    private void NegativeJump(float hor, float ver)
    {
        if (isDead || isInSuperJump)
            return;

        if (shake != null)
        {
            shake.Shake(0.6f);
        }

        if (LeanTween.isTweening(gameObject))
        {
            LeanTween.cancel(gameObject);
        }

        // The vertical part of the push becomes the starting momentum for the fall code.
        yMomentum = ver;

        // badJumpFactor decays from ver × badBumperForceMultiplier to 0 over 0.8 × jumpTime; for
        // example ver -0.7 with multiplier 2 starts at -1.4 extra per step, and it also seeds the
        // SmoothDamp velocity.
        LeanTween.value(ver, 0, jumpTime * 0.8f).setEase(badJumpCurve).setOnUpdate(val =>
        {
            badJumpFactor = val * badBumperForceMultiplier;
            mumentumVel = badJumpFactor;
        });
        
        // The horizontal part of the push becomes a side rotation of the pole.
        pole.SidePushRotation(hor, LeanTweenType.easeOutExpo, 0.5f);
        DeviceVibration.Vibrate(1f);
        DidBadBump();
    }

    public void SetPachinko()
    {
        if (LeanTween.isTweening(gameObject))
        {
            LeanTween.cancel(gameObject);
        }

        // Only Y position stays free, so physics moves the player straight up and down while the
        // tween and fall code are off.
        _rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        _isInPachinko = true;
        StartCoroutine(DelayedPachinkoLaunch());
    }

    private IEnumerator DelayedPachinkoLaunch()
    {
        // The first launch happens one frame after the constraints change; a second kick follows
        // after 0.5 s real time only if speed is still under 30.
        yield return null;
        _rb.AddForce(Vector3.up * 100f, ForceMode.VelocityChange);

        yield return new WaitForSecondsRealtime(0.5f);
        if (_rb.velocity.magnitude < 30f)
        {
            _rb.AddForce(Vector3.up * 100f, ForceMode.VelocityChange);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!_isInitialized)
            return;
        
        HandleCollision(collision);
    }

    private void HandleCollision(Collision collision)
    {
        // Pachinko mode leaves bouncing entirely to physics, so bumper handlers are skipped.
        if (isDead || _isReviving || IsInPachinko)
            return;

        switch (collision.gameObject.tag)
        {
            case "Bumper":
                HandleBumper(collision);
                break;
            case "Bad Bumper":
                HandleBadBumper(collision);
                break;
            case "Gold Bumper":
                HandleGoldBumper(collision);
                break;
        }
    }

    private void HandleGoldBumper(Collision collision)
    {
        SetPachinko();
        AnimationUtils.SafeInvoke(DidSuperJump);
    }

    private void HandleBadBumper(Collision collision)
    {
        // The bad bumper is replaced by a regular one at its parent's pose, the hit object is
        // deactivated, and the powerup stays active for later hits.
        if (_activeRedsBreaker)
        {
            var parTransform = collision.collider.transform.parent;

            CreateGreenBumperAtPos(parTransform.position, parTransform.rotation);
            collision.gameObject.SetActive(false);
            Jump();
            return;
        }

        if (breaker)
        {
            BreakBumper(collision.transform);
            return;
        }

        // Direction from the bumper's centre to the contact point, pointing away from the bumper;
        // x becomes the side push and y the vertical push.
        var negativeDir = -(collision.collider.transform.position - collision.contacts[0].point).normalized;
        NegativeJump(negativeDir.x, negativeDir.y);
    }

    private void BreakBumper(Transform breakTransform)
    {
        // An invincible player leaves the bumper untouched.
        if (IsInvinsible)
            return;
        
        breakTransform.SetParent(null);
        Destroy(breakTransform.gameObject, 3f);
        var rb = breakTransform.gameObject.AddComponent<Rigidbody>();
        rb.mass = 0.02f;
        rb.drag = 0;
        rb.AddForce((Vector3.up + Vector3.back) * 2f, ForceMode.Impulse);
        // Layer 2 is Unity's built-in Ignore Raycast layer; the loose piece is destroyed 3 s after
        // detaching.
        rb.gameObject.layer = 2;
        
        
        shake.Shake(0.3f);
        DeviceVibration.Vibrate(0.5f);
    }
    
    public void ChangedCharacter()
    {
        if (_activeRedsBreaker)
        {
            AnimationUtils.SafeInvoke(HelmetOn);
        }
    }

    public bool IsWearingHelmet()
    {
        return _activeRedsBreaker;
    }
    
    public void Revive()
    {
        _isReviving = true;
        isDead = false;
        LeanTween.cancel(gameObject);
        // Snaps camera height + 13 down to a multiple of 5; for example, a camera at 40 gives 53,
        // and 53 − 3 = 50.
        float height = Camera.main.transform.position.y + 13f;
        float extraHeight = height % 5;
        height -= extraHeight;
        LeanTween.moveY(gameObject, height, 3f).setEaseOutSine();
        
        // _isReviving clears after 2.32 s of scaled time, before the 3 s rise ends; the helper
        // bumper arrives at 2.8 s real time.
        StartCoroutine(WingsAppearanceSequence());
        StartCoroutine(DelayedSummonHelper(2.8f));
    }

    private IEnumerator WingsAppearanceSequence()
    {
        _reviveParticles.Play();
        _wingsHolder.transform.localScale = Vector3.zero;
        _wingsHolder.SetActive(true);

        LeanTween.scale(_wingsHolder.gameObject, Vector3.one, 0.3f).setEaseOutBack();

        yield return new WaitForSeconds(1f);
        _reviveParticles.Stop();
        LeanTween.scale(_wingsHolder.gameObject, Vector3.zero, 0.3f).setEaseInBack();

        yield return new WaitForSeconds(1.32f);
        _isReviving = false;

        _wingsHolder.SetActive(false);
    }

    private void HandleBumper(Collision collision)
    {
        if (breaker)
        {
            BreakBumper(collision.transform);
            return;
        }

        var bumperPos = collision.collider.transform.position;
        var hitPoint = collision.contacts[0].point;

        // Positive when the contact lies below the bumper's origin; for example, bumper y 20 and
        // contact 19.7 give 0.3, so the streak grows and, with multiplier 3, the jump goes 0.9
        // higher before rounding.
        comboFactor = bumperPos.y - hitPoint.y;
        var yBase = Mathf.RoundToInt(bumperPos.y);

        if (comboFactor > 0)
            streakJumps++;
        else
        {
            streakJumps = 0;
            comboFactor = 0;
        }

        // Runs before the super jump check, so Bump reports the streak including this hit.
        SaveBumper(yBase);
        
        // With comboLevelToSuperjump 10, the tenth consecutive positive hit launches a super jump
        // instead of a normal jump, and the streak restarts.
        if (streakJumps == comboLevelToSuperjump)
        {
            SuperJump();
            streakJumps = 0;
        }
        else
            Jump();
    }

    public void Die()
    {
        if (_isReviving)
            return;

        // SecondChance is spent on the first death and turns it into a revive.
        if (_activeSecondChance)
        {
            Revive();
            PowerupTriggered.Invoke(PowerUps.PowerUpTypes.SecondChance);
            _activeSecondChance = false;
            return;
        }
        
        // TestForDeath keeps calling Die every step once its counter is exhausted, so this flag
        // stops the death effects from repeating.
        if (!isDead)
        {
            PlayerDied();
            isDead = true;
            shake.Shake(2f);
            _deathParticles.Play();
        }
    }

    public void Continue()
    {
        LeanTween.cancel(gameObject);
        isDead = false;
        isInSuperJump = false;
        breaker = false;
        yMomentum = 0;
        // Vector3.up times a height puts x and z at zero; Revive then raises the player from
        // there.
        transform.position = Vector3.up * (Camera.main.transform.position.y + 10f);
        Revive();
    }

    private IEnumerator DelayedSummonHelper(float delay = 1.5f)
    {
        yield return new WaitForSecondsRealtime(delay);
        SummonHelperBumper();
    }

    private void SaveBumper(int newHeight)
    {
        // Example: memory [5,10,15,20,25] and a new height 30 raise Bump, then 5 is dropped;
        // hitting 25 again raises RegularJump instead.
        if (!_bumpersMemory.Contains(newHeight))
        {
            _bumpersMemory.Add(newHeight);
            Bump(streakJumps);
            if (_bumpersMemory.Count > 5)
            {
                _bumpersMemory.RemoveAt(0);
            }
        }
        else
        {
            RegularJump();
        }
    }

    private void ApplyConfiguration()
    {
        jumpHeight = Config.JumpHeight;
        jumpTime = Config.JumpTime;
        superjumpHeight = Config.SuperjumpHeight;
        comboLevelToSuperjump = Config.ComboLevelToSuperjump;
    }
    
    protected override void OnHyperDestroy()
    {
        
    }
}

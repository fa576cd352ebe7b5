/*
 * Queues and plays an actor's theatre animations: one-shot clips, walks to a position, and random
 * idle clips whenever the queue is empty. Public Play methods and WalkTo only append to the queue.
 * AnimationRoutine consumes it one item at a time, and in the shown code that coroutine is started
 * only by ResetAnimations. While a walk item is active, Update moves the actor each frame through
 * WalkUpdate, and AnimationRoutine waits until _isWalking is cleared. The head text and texture
 * helpers show floating gain feedback directly, without going through the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class TheatreAnimationManager : MonoBehaviour
{
    public Animation animationObject;

    public AnimationClip happyAnimation, unhappyAnimation;
    public AnimationClip[] idleAnimations;
    public PersonalityAnimationContainer dominateAnimations, collaborationAnimations, neglectfulAnimations, appeasementAnimations;
    public AnimationClip walkNormalAnimation, bowAnimation;

    protected enum ANIMATIONTYPE
    {
        Walking, Action
    }
    
    protected class AnimationQueueItem
    {
        public AnimationQueueItem(string name)
        {
            this.Type = ANIMATIONTYPE.Action;
            AnimationName = name;
        }

        /// <summary>
        /// Used only by WalkAnimationQueueItem. It always sets the type to Walking, which is what
        /// tells AnimationRoutine to cast the item and read its Position.
        /// </summary>
        protected AnimationQueueItem(string name, ANIMATIONTYPE type)
        {
            this.Type = ANIMATIONTYPE.Walking;
            AnimationName = name;
        }

        public ANIMATIONTYPE Type { get; private set; }
        public string AnimationName { get; private set; }
    }

    protected class WalkAnimationQueueItem : AnimationQueueItem
    {

        public WalkAnimationQueueItem(string name, Vector3 pos)
            : base(name, ANIMATIONTYPE.Walking)
        {
            Position = pos;
        }
        public Vector3 Position { get; private set; }
    }

    /// <summary>
    /// FIFO of pending items. Items are added at the end and removed from index 0 by
    /// AnimationRoutine.
    /// </summary>
    protected List<AnimationQueueItem> _animationQueue;

    public ActorHeadText _headText;
    public ActorHeadTexture _actingHeadTexture;
    public ActorHeadTexture _shieldHeadTexture;
    public ActorHeadTexture _desiredRoleTexture;

    protected bool _isWalking;
    protected Vector3 _walkingToPos;
    protected float _movementSpeed;
    public Vector3 _flipOutOffsetPos;

    protected Vector3 _flipOutPos, _forwardPos, _initialPos;

    /// <summary>
    /// Clip waits are shortened by this value, so the next CrossFade starts while the current clip
    /// is still finishing.
    /// </summary>
    protected float crossFadeTime = 0.3f;

    protected float _walkingSpeed = 2.0f;
    protected float _rotationSpeed = 500.0f;
    protected float _speedSmoothing = 10.0f;
    protected Vector3 _movementDirection = Vector3.zero;

    public float _expressConflictPosForwardOffset = 1f;

    /// <summary>
    /// True while IdleAnimationRoutine is running. It is also the flag that stops AnimationRoutine
    /// from starting a second idle.
    /// </summary>
    bool _idle;

    protected bool gameRunning = true;

    /// <summary>
    /// Name of the last clip passed to PlayAnimation. IdleAnimationRoutine compares against it to
    /// decide between rewinding and cross-fading.
    /// </summary>
    private string _lastAnim = string.Empty;
  
   void Awake()
    {
        _animationQueue = new List<AnimationQueueItem>();
        _isWalking = false;

        // ClampForever holds the last frame of a one-shot clip until the next cross-fade. Walking
        // loops because it plays for however long the movement takes.
        SetWrapMode(idleAnimations, WrapMode.ClampForever);
        SetWrapMode(happyAnimation, WrapMode.ClampForever);
        SetWrapMode(unhappyAnimation, WrapMode.ClampForever);
        SetWrapMode(neglectfulAnimations, WrapMode.ClampForever);
        SetWrapMode(dominateAnimations, WrapMode.ClampForever);
        SetWrapMode(collaborationAnimations, WrapMode.ClampForever);
        SetWrapMode(appeasementAnimations, WrapMode.ClampForever);
        SetWrapMode(bowAnimation, WrapMode.ClampForever);
        SetWrapMode(walkNormalAnimation, WrapMode.Loop);
    }

    void SetWrapMode(PersonalityAnimationContainer animContainer, WrapMode wm)
    {
        SetWrapMode(animContainer.annoyed, wm);
        SetWrapMode(animContainer.frustrated, wm);
        SetWrapMode(animContainer.furious,wm);
        SetWrapMode(animContainer.relief, wm);
    }

    void SetWrapMode(AnimationClip [] animArray, WrapMode wm)
    {
        if (animArray.Length > 0)
        {
            for (int i = 0; i < animArray.Length; i++)
            {
                SetWrapMode(animArray[i], wm);
            }
        }
    }

    void SetWrapMode(AnimationClip anim, WrapMode wm)
    {
        anim.wrapMode = wm;
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;

        if (_isWalking)
        {
            WalkUpdate(deltaTime);
        }
    }
   
    /// <summary>
    /// Runs every frame. While walking it does nothing. Otherwise it takes the head of the queue
    /// and, if an idle is running, stops the idle first. A walk item starts the walk clip and hands
    /// control to WalkUpdate. An action item plays its clip and suspends this routine for the
    /// clip's length. An empty queue starts one idle cycle.
    /// </summary>
    IEnumerator AnimationRoutine()
    {
        while (gameRunning)
        {
            if (!_isWalking)
            {
                if (_animationQueue.Count > 0)
                {
                    if (_idle)
                    {
                        StopCoroutine("IdleAnimationRoutine");
                        _idle = false;
                    }
                    AnimationQueueItem anim = _animationQueue[0];
                    _animationQueue.RemoveAt(0);
                    if (anim.Type == ANIMATIONTYPE.Walking )
                    {
                         _walkingToPos = ((WalkAnimationQueueItem)anim).Position;
                        PlayAnimation(walkNormalAnimation.name);
                        _isWalking = true;
                    }
                    else
                    {
                        float animLength = animationObject.GetClip(anim.AnimationName).length;
                        PlayAnimation(anim.AnimationName);
                        // For a 2 s clip this waits 1.7 s, so the next queued clip blends in over
                        // the last 0.3 s.
                        yield return new WaitForSeconds(animLength - crossFadeTime);
                    }
                }
                else if (!_idle)
                {
                    _idle = true;
                    StartCoroutine("IdleAnimationRoutine");
                }
            }
            yield return null;
        }
    }

    IEnumerator IdleAnimationRoutine()
    {
        // Picks a random idle clip; the int overload of Range excludes the upper bound. When it
        // finishes, it clears _idle, so AnimationRoutine either starts another idle or plays a
        // newly queued item.
        string anim = idleAnimations[UnityEngine.Random.Range(0, idleAnimations.Length)].name;
        float animLength = animationObject.GetClip(anim).length;
        // Cross-fading to the clip that is already playing would not restart it, so the clip is
        // rewound to replay it from the start.
        if (_lastAnim == anim)
        {
            animationObject.Rewind();
        }
        else
        {
            PlayAnimation(anim);
        }
        yield return new WaitForSeconds(animLength - crossFadeTime);
        _idle = false;
        yield return null;
    }

    void WalkUpdate(float deltaTime)
    {
        Vector3 targetDirection = _walkingToPos - transform.position;

        UpdateSmoothMovementDirection(targetDirection, deltaTime);

        // Moves along the smoothed direction, not straight at the target, so the actor curves
        // toward the goal while turning.
        Vector3 currentMovement = _movementDirection * _movementSpeed * deltaTime;
        transform.Translate(currentMovement, Space.World);

        transform.rotation = Quaternion.LookRotation(_movementDirection);

        // Within 0.1 units the actor snaps onto the target, turns to the camera, and clears
        // _isWalking, which lets AnimationRoutine continue.
        if(Vector3.Distance(transform.position, _walkingToPos) < 0.1f)
        {
            LookAtCamera();
            transform.position = _walkingToPos;
            _isWalking = false;
        }
      
    }

    void LookAtCamera()
    {
        Quaternion rotation = Quaternion.LookRotation(Camera.mainCamera.transform.position - transform.position);
        // Zeroing the x and z components leaves only a turn about the vertical axis, so the actor
        // faces the camera without tilting.
        rotation.x = 0;
        rotation.z = 0;
        transform.rotation = rotation;
    }
    
    public void UpdateSmoothMovementDirection(Vector3 targetDirection, float deltaTime)
    {
        if (targetDirection != Vector3.zero)
        {
            // Turns the current direction toward the target by at most _rotationSpeed degrees per
            // second. At 500 and 0.02 s, that is 10 degrees in a frame.
            _movementDirection = Vector3.RotateTowards(_movementDirection, targetDirection, _rotationSpeed * Mathf.Deg2Rad * deltaTime, 1000);
            _movementDirection = _movementDirection.normalized;

            var curSmooth = _speedSmoothing * deltaTime;
            // Speed eases off near the goal. At distance 3 the target speed is 1 × 2 = 2, and at
            // 0.4 it is 0.8. With deltaTime 0.02, each frame moves the speed 20% of the way toward
            // that target.
            var targetSpeed = Mathf.Min(targetDirection.magnitude, 1.0f);


            targetSpeed *= _walkingSpeed;

            _movementSpeed = Mathf.Lerp(_movementSpeed, targetSpeed, curSmooth);
        }
    }

    public void PlaySpreadingReceived(int nConflict)
    {
        // For nConflict 3, this shows "+3" in red above the actor.
        _headText.PlayTextFloatingAnimation(string.Format("+{0}", nConflict), Color.red);
    }

    public void PlayShieldGain(int nShield)
    {
        _shieldHeadTexture.PlayGainFloatingAnimation();
    }

    public void PlayActingGain(int nActing)
    {
        _actingHeadTexture.PlayGainFloatingAnimation();
    }

    public void PlayDesiredroleGain(RoleContainer role)
    {
        _desiredRoleTexture.ChangeTexture(role.guiRep);
        _desiredRoleTexture.PlayGainFloatingAnimation();
    }

    public void PlayReliefAnimation(NPCPERSONALITYTHEATRE personality)
    {
        PersonalityAnimationContainer container;

        switch (personality)
        {
            case NPCPERSONALITYTHEATRE.Acommodation:
                container = appeasementAnimations;
                break;
            case NPCPERSONALITYTHEATRE.Avoiding:
                container = neglectfulAnimations;
                break;
            case NPCPERSONALITYTHEATRE.Collaborative:
                container = collaborationAnimations;
                break;
            case NPCPERSONALITYTHEATRE.Competitive:
                container = dominateAnimations;
                break;
            // Any unlisted personality falls back to the appeasement set, matching Acommodation.
            default: container = appeasementAnimations;
                break;
        }

        string reliefanim = container.GetRelief().name;
        QueuePlayAnimation(reliefanim);
    }

    public void PlayHappyAnimation()
	{
        string happyAnim = happyAnimation.name;
		QueuePlayAnimation(happyAnim);
	}

    public void PlaySadAnimation(bool newState, NPCPERSONALITYTHEATRE personality, NPCEMOTIONALSTATE emoState)
    {
        string sadAnim;
        // When newState is false, the generic unhappy clip is used. When it is true, the clip
        // comes from the personality's container for the given emotional state.
        if (!newState)
        {
            sadAnim = unhappyAnimation.name;
        }
        else
        {
            PersonalityAnimationContainer container;
            switch (personality)
            {
                case NPCPERSONALITYTHEATRE.Acommodation:
                    container = appeasementAnimations;
                    break;
                case NPCPERSONALITYTHEATRE.Avoiding:
                    container = neglectfulAnimations;
                    break;
                case NPCPERSONALITYTHEATRE.Collaborative:
                    container = collaborationAnimations;
                    break;
                case NPCPERSONALITYTHEATRE.Competitive:
                    container = dominateAnimations;
                    break;
                default: container = appeasementAnimations;
                    break;
            }


            sadAnim = container.GetEmoStateAnimation(emoState).name;
        }

        QueuePlayAnimation(sadAnim);
    }

    public void PlayBowAnimation()
    {
        string animName = bowAnimation.name;
        QueuePlayAnimation(animName);
    }

    private void PlayAnimation(string animName)
    {
        _lastAnim = animName;
        animationObject.CrossFade(animName, crossFadeTime);
    }

    private void QueuePlayAnimation(string animName)
    {
        // Only queues the clip; nothing plays until AnimationRoutine reaches this item.
        _animationQueue.Add(new AnimationQueueItem(animName));
    }

    private void QueueWalkingAnimation(string animName, Vector3 pos)
    {
        _animationQueue.Add(new WalkAnimationQueueItem(animName, pos));
    }

    public void WalkTo(Vector3 position)
    {
        // The direction is seeded from the current facing when the walk is queued, so smoothing
        // starts from where the actor looks at that moment.
        _movementDirection = transform.forward;
        QueueWalkingAnimation(walkNormalAnimation.name, position);
    }

	/// <summary>
	/// Stops both coroutines, empties the queue, stops all clips, and clears both flags, then faces
	/// the camera and restarts AnimationRoutine. Because _idle is now false, the restarted routine
	/// begins a fresh idle on its first frame with an empty queue.
	/// </summary>
	public void ResetAnimations()
	{
        StopCoroutine("AnimationRoutine");
        StopCoroutine("IdleAnimationRoutine");
        _animationQueue.Clear();
        animationObject.Stop();
        _isWalking = false;
        _idle = false;
        LookAtCamera();
        StartCoroutine("AnimationRoutine");
	}
}

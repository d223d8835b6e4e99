/*
 * Moves a Mirror-networked character and keeps its copies on other clients in step. On the owning
 * client, Update turns the public input fields into CharacterController motion with its own
 * gravity, jump cooldown and fall-damage check. FixedUpdate turns look input into body yaw, camera
 * aim offset and zoom, and LateUpdate points the head at the camera's aim point. Position and
 * rotation go to the server about sixty times a second and head rotation every frame; the server
 * relays both to every client, and non-owning copies apply them. OnAnimatorIK plants the feet on
 * the ground with raycasts and shifts the controller centre to match.
 */
using UnityEngine;
using Mirror;
using Cinemachine;
using AK.Wwise;
using TMPro;

public class PlayerMovement : NetworkBehaviour
{
    public CharacterController controller;
    public GameObject _Camera;
    [HideInInspector]
    public CinemachineComposer composer;
    public GameObject Head;
    /// <summary>
    /// Head rotation kept between frames: the owner stores its aim here each LateUpdate, while
    /// other copies receive it through RpcSyncHead and reapply it over the animation.
    /// </summary>
    Quaternion HeadRotation;
    public Transform Skeleton;

    [Header("Player Grounded")]
    [Tooltip("If the character is grounded or not. Not part of the CharacterController built in grounded check")]
    [HideInInspector]
    public bool Grounded = true;

    [Tooltip("Useful for rough ground")]
    public float GroundedOffset = -0.14f;

    [Tooltip("The radius of the grounded check. Should match the radius of the CharacterController")]
    public float GroundedRadius = 0.28f;
    [Tooltip("What layers the character uses as ground")]
    public LayerMask GroundLayers;

    [HideInInspector]
    public Vector2 move;

    [HideInInspector]
    public Vector2 look;

    [HideInInspector]
    public bool zoom;

    [HideInInspector]
    public bool jump;

    [HideInInspector]
    public bool sprint;

    public Animator animator;

    [Tooltip("The height the player can jump")]
    public float JumpHeight = 1.2f;

    [Tooltip("The character uses its own gravity value. The engine default is -9.81f")]
    public float Gravity = -15.0f;
    [Tooltip("Time required to pass before being able to jump again. Set to 0f to instantly jump again")]
    public float JumpTimeout;
    [Tooltip("Time required to pass before entering the fall state. Useful for walking down stairs")]
    public float FallTimeout = 0.15f;

    /// <summary>
    /// Downward speed held while grounded so the controller keeps pressing into the floor; a jump
    /// resets it to -2.
    /// </summary>
    [HideInInspector]
    public float baseVerticalVelocity = -2f;
    /// <summary>
    /// Counts down only while grounded, and a jump needs it at or below zero; every airborne frame
    /// resets it to JumpTimeout, so the cooldown starts on landing.
    /// </summary>
    float _jumpTimeoutDelta;
    /// <summary>
    /// Reset to FallTimeout while grounded; FreeFall is set only once this drops below zero in the
    /// air, so short drops such as stairs skip the fall animation.
    /// </summary>
    float _fallTimeoutDelta;

    [HideInInspector]
    public float _verticalVelocity;

    /// <summary>
    /// Gravity is added only while vertical speed is below this, and jump speed is clamped to plus
    /// or minus this value.
    /// </summary>
    float _terminalVelocity = 53f;

    float speed;
    /// <summary>
    /// Scales the ramps in Update: speed gains 16 times this per second with input and loses 8
    /// times this per second without.
    /// </summary>
    float acceleration = 1;

    [HideInInspector]
    public float followOffset;
    [HideInInspector]
    public float bodyRotation;

    [Range(0, 1)]
    public float DistanceToGround;

    /// <summary>
    /// Controller centre height read in Awake; the IK code lifts the centre above this and returns
    /// to it.
    /// </summary>
    float OriginalHeight;
    /// <summary>
    /// Lets Update restore Gravity after a death has set it to zero.
    /// </summary>
    float OriginalGravity;
    float centerDiff;

    public override void OnStartAuthority()
    {
        // Only the owning client enables its camera and caches the composer that FixedUpdate
        // moves, so other copies never touch the composer.
        _Camera.SetActive(true);
        composer = _Camera.GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineComposer>();
        HeadRotation = Head.transform.rotation;
        base.OnStartAuthority();
    }

    private void Awake()
    {
        OriginalHeight = GetComponent<CharacterController>().center.y;
        OriginalGravity = Gravity;
    }

    private void Start()
    {
        // Repeats every 1/60 second on every copy; SyncPlayerPosition itself returns early unless
        // this is the owning client.
        InvokeRepeating(nameof(SyncPlayerPosition), 0, 1f/60);
    }

    void Update()
    {
        // When GameManager.instance is null, movement still runs; only an existing manager that
        // cannot start the game blocks it.
        if (!isLocalPlayer || (GameManager.instance != null && !GameManager.instance.CanStartGame)) return;

        // While dead, input, vertical speed and gravity are zeroed and the jump and ground checks
        // are skipped, so no fall death can trigger; horizontal speed keeps decaying because move
        // is zero.
        if (GetComponent<PlayerControl>().deathTime > 0)
        {
            _verticalVelocity = 0;
            move = Vector2.zero;
            Gravity = 0;
        }
        else
        {
            // JumpAndGravity reads Grounded from the previous frame, then GroundedCheck sees the
            // speed just updated, so a landing frame still holds the falling speed.
            JumpAndGravity();
            GroundedCheck();
            Gravity = OriginalGravity;
        }

        // At 60 fps with acceleration 1, input adds about 0.27 per frame, so sprinting reaches the
        // cap of 8 in half a second. Without sprint the cap is 4, so releasing sprint drops speed
        // to 4 at once. With no input, speed falls 8 per second, so stopping from 4 takes half a
        // second.
        if (move != Vector2.zero) speed = Mathf.Clamp(speed + 16 * acceleration * Time.deltaTime, 0, sprint ? 8 : 4);
        else speed = Mathf.Clamp(speed - 8 * acceleration * Time.deltaTime, 0, sprint ? 8 : 4);

        // Only the sign of each axis counts; analog magnitude is dropped and normalizing keeps
        // diagonals as fast as straight moves, while no input stays a zero vector.
        Vector3 tempPlayerVelocity = (move.x > 0 ? transform.right : Vector3.zero) 
        + (move.x < 0 ? -transform.right : Vector3.zero) 
        + (move.y > 0 ? transform.forward : Vector3.zero) 
        + (move.y < 0 ? -transform.forward : Vector3.zero);
        tempPlayerVelocity = tempPlayerVelocity.normalized;
        // Both parts are scaled by deltaTime, so Move receives this frame's displacement.
        Vector3 velocity = Quaternion.Euler(0, transform.rotation.x, 0) * tempPlayerVelocity * speed * Time.deltaTime
                        + new Vector3(0, _verticalVelocity, 0) * Time.deltaTime;

        animator.SetFloat("Speed", speed);
        // MotionSpeed is 1 at the walking cap of 4 and 2 at the sprint cap of 8.
        animator.SetFloat("MotionSpeed", speed / 4);

        if (controller.enabled) controller.Move((velocity));

        // Sent every frame while in game, unlike position, which is sent on the 1/60 second timer.
        if (isLocalPlayer && GetComponent<RoomPlayer>().InGame) CmdSyncHead(Head.transform.rotation);
    }

    void FixedUpdate()
    {
        if (!isLocalPlayer) return;

        if (Cursor.lockState == CursorLockMode.Locked)
        {
            // With targetFrameRate 60 and sensitivity 0, MS is 1; sensitivity 30 gives 1.5. The
            // clamp keeps it between 0.1 and 100.
            float MS = Mathf.Clamp((Application.targetFrameRate + SaveData.instance.playerPrefs.MouseSensitivity) / 60f, 0.1f, 100);

            transform.Rotate(0f, look.x * 0.06f * MS, 0f);
            // Vertical look below 1 is ignored; vertical aim moves the composer's tracked offset
            // within -4 to 5 instead of pitching the body.
            if (Mathf.Abs(look.y) >= 1f)
            {
                composer.m_TrackedObjectOffset.y = Mathf.Clamp(composer.m_TrackedObjectOffset.y + (look.y * -0.002f * MS), -4.0f, 5.0f);
            }

            // Each physics step closes 10% of the gap toward 25 when zoomed or 60 otherwise, and
            // the UI camera gets the same value so overlays line up.
            float FOV = Mathf.Lerp(_Camera.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView, (zoom ? 25 : 60), 0.1f);
            _Camera.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView = FOV;
            Camera.main.transform.Find("UI Camera").GetComponent<Camera>().fieldOfView = FOV;
        }
    }

    void LateUpdate()
    {
        // Runs on every copy, but only while in game.
        if (!GetComponent<RoomPlayer>().InGame) return;

        if (isLocalPlayer)
        {
            // Aims at a point 2 units in front of the camera, centred and 30% up the viewport,
            // then keeps only the local pitch so the head never turns sideways.
            Head.transform.LookAt(Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.3f, 2f)));
            Head.transform.localEulerAngles = new Vector3(Head.transform.localEulerAngles.x, 0f, 0f);
            HeadRotation = Head.transform.rotation;

            // Held-object update runs after the head has been aimed for this frame.
            GetComponent<PlayerControl>().UpdateHoldObject();
        }
        else
        {
            Head.transform.rotation = HeadRotation;
        }
    }

    private void GroundedCheck()
    {
        // set sphere position, with offset
        Vector3 spherePosition = new Vector3(transform.position.x, transform.position.y - GroundedOffset,
            transform.position.z + controller.center.z);
        Grounded = Physics.CheckSphere(spherePosition, GroundedRadius, GroundLayers,
            QueryTriggerInteraction.Ignore);
        // Landing at -13 or faster kills. With Gravity -15, walking off an edge from about -2
        // reaches this after about 0.73 s; a 6 m/s jump reaches it after about 1.27 s.
        if (Grounded && _verticalVelocity <= -13f)
        {
            GetComponent<PlayerControl>().Die("You fell a bit too far");
        }
            
        animator.SetBool("Grounded", Grounded);
    }


    private void JumpAndGravity()
    {
        if (Grounded)
        {
            // reset the fall timeout timer
            _fallTimeoutDelta = FallTimeout;

            // update animator
                animator.SetBool("Jump", false);
                animator.SetBool("FreeFall", false);

            // stop our velocity dropping infinitely when grounded
            if (_verticalVelocity < 0.0f)
            {
                // Descending while grounded snaps to baseVerticalVelocity, but gravity is still
                // added at the end of this method, so grounded speed sits slightly below it.
                _verticalVelocity = baseVerticalVelocity;
            }

            // Jump
            if (jump && _jumpTimeoutDelta <= 0.0f)
            {
                baseVerticalVelocity = -2f;

                // the square root of H * -2 * G = how much velocity needed to reach desired height
                _verticalVelocity = Mathf.Clamp(Mathf.Sqrt(JumpHeight * -2f * Gravity), -_terminalVelocity, _terminalVelocity);

                // update animator
                    animator.SetBool("Jump", true);
            }

            // jump timeout
            if (_jumpTimeoutDelta >= 0.0f)
            {
                _jumpTimeoutDelta -= Time.deltaTime;
            }
        }
        else
        {
            // reset the jump timeout timer
            _jumpTimeoutDelta = JumpTimeout;

            // fall timeout
            if (_fallTimeoutDelta >= 0.0f)
            {
                _fallTimeoutDelta -= Time.deltaTime;
            }
            else
            {
                // update animator
                    animator.SetBool("FreeFall", true);
            }

            // if we are not grounded, do not jump
            jump = false;
        }

        // apply gravity over time if under terminal (multiply by delta time twice to linearly speed up over time)
        if (_verticalVelocity < _terminalVelocity)
        {
            _verticalVelocity += Gravity * Time.deltaTime;
        }
    }

    public void SyncPlayerPosition()
    {
        // Only the owning client sends its position.
        if (!isLocalPlayer || !hasAuthority) return;
        if (GetComponent<RoomPlayer>().InGame) CmdSetPlayerPosition(transform.position, transform.rotation);
    }

    [Command] 
    void CmdSetPlayerPosition(Vector3 pos, Quaternion rotation)
    {
        // The server passes the values on unchanged to every client.
        RpcSetPlayerPosition(pos, rotation);
    }

    [ClientRpc]
    void RpcSetPlayerPosition(Vector3 pos, Quaternion rotation)
    {
        // The owner skips its own echo so a delayed copy never pulls it back.
        if (!isLocalPlayer)
        {
            transform.position = pos;
            transform.rotation = rotation;
        }
    }

    [Command] 
    void CmdSyncHead(Quaternion localRotation)
    {
        RpcSyncHead(localRotation);
    }

    [ClientRpc]
    void RpcSyncHead(Quaternion rotationToSync)
    {
        // Non-owners apply this in LateUpdate; the owner overwrites it there with its own aim.
        HeadRotation = rotationToSync;
    }

    void OnAnimatorIK(int layerIndex)
    {
        // Foot weights come from animator float parameters, so the IK fades in and out with the
        // animation.
        animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, animator.GetFloat("LeftFootWeight"));
        animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, animator.GetFloat("LeftFootWeight"));
        animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, animator.GetFloat("RightFootWeight"));
        animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, animator.GetFloat("RightFootWeight"));

        var rightFootPos = SetFootIK(AvatarIKGoal.RightFoot);
        var leftFootPos = SetFootIK(AvatarIKGoal.LeftFoot);

        //Lower mesh to top global position of foot
        if (animator.GetFloat("Speed") <= 2)
        {
            // Lifts the centre by the height gap between the feet, with the cap shrinking as speed
            // rises. At speed 0 a 0.3 gap is capped to 0.25, at speed 1 the cap is 0.125, and at
            // speed 2 it is 0.
            centerDiff = Mathf.Clamp(Mathf.Abs(leftFootPos.y - rightFootPos.y), 0, 0.25f - (0.25f * (animator.GetFloat("Speed") / 2)));
            GetComponent<CharacterController>().center = Vector3.Lerp(GetComponent<CharacterController>().center, new Vector3(0, OriginalHeight + centerDiff, 0), 8f * Time.deltaTime);
        }
        else
        {
            centerDiff = 0;
            // Above speed 2 the centre returns to its original height, and faster than it is
            // lifted.
            GetComponent<CharacterController>().center = Vector3.Lerp(GetComponent<CharacterController>().center, new Vector3(0, OriginalHeight, 0), 10 * Time.deltaTime);
        }

        if (GetComponent<PlayerControl>().HoldObject != null)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
            // The right hand reaches 55% of the way from a point a quarter unit right of and below
            // the camera to the held object.
            animator.SetIKPosition(AvatarIKGoal.RightHand, Vector3.Lerp(_Camera.transform.position + _Camera.transform.right / 4 - _Camera.transform.up / 4, GetComponent<PlayerControl>().HoldObject.transform.position, 0.55f));
        }
    }

    public Vector3 SetFootIK(AvatarIKGoal footGoal)
    {
        // Casts down from half a unit above the animated foot, over DistanceToGround plus half the
        // controller height.
        Ray r = new Ray(animator.GetIKPosition(footGoal) + (Vector3.up / 2), Vector3.down);
        RaycastHit rh;
        if (Physics.Raycast(r, out rh, DistanceToGround + GetComponent<CharacterController>().height / 2, GroundLayers, QueryTriggerInteraction.Ignore))
        {
            Vector3 temp = rh.point;
            temp.y += DistanceToGround;
            animator.SetIKPosition(footGoal, temp);
            // Projecting forward onto the surface and using the normal as up tilts the foot to
            // match the slope.
            Vector3 normal = Vector3.ProjectOnPlane(transform.forward, rh.normal);

            animator.SetIKRotation(footGoal, Quaternion.LookRotation(normal, rh.normal));
            return temp;
        }

        // On a miss no IK target is set, and the returned height still feeds the centre lift in
        // OnAnimatorIK.
        return animator.GetIKPosition(footGoal) - new Vector3(0, DistanceToGround, 0);
    }

    public void PlayFootstepSFX(string type)
    {
        if (SoundProfileManager.instance != null)
        {
            float Speed = animator.GetFloat("Speed");

            // Walk events sound only at speed 4 or less and run events only above it, so
            // overlapping gait clips do not both play; landing reuses the run sound.
            if (type == "walk" && Speed <= 4)
            {
                SoundProfileManager.instance.PlaySoundEvent(this, "walk");
            }
            else if (type == "run" && Speed > 4)
            {
                SoundProfileManager.instance.PlaySoundEvent(this, "run");
            }
            else if (type == "land")
            {
                SoundProfileManager.instance.PlaySoundEvent(this, "run");
            }
        }
    }
}

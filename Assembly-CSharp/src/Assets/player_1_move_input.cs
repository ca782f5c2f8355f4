/*
 * Moves the player's CharacterController from axis input taken relative to the active Cinemachine
 * camera. Two velocities are combined: v_input is rebuilt from input each frame and then damped.
 * v_move_vector persists and carries gravity, jumps, knockback-free sliding and wall jumps. Update
 * does the whole sequence only while HealthSystem.isDead is false: it reads input, jumps, turns
 * the player, applies gravity and wall cling, moves, damps, and then updates the grounded state.
 * OnControllerColliderHit sets wall contact and FixedUpdate releases it. Other components change
 * speed, jumping, slipperiness, powers and respawn through the public methods.
 */
using System.Collections;
using UnityEngine;

public class player_1_move_input : MonoBehaviour {
    public float a_g = -9.8f;
    public Vector3 v_move_vector;
    /// <summary>
    /// Per-frame input is added, used in Move, then scaled by 0.4. Under steady input f this
    /// settles at u = 0.4(u + f), so u = 0.667f, and Move uses u + f = 1.667f.
    /// </summary>
    private Vector3 v_input;
    public Vector3 slippery_move_vector;
    private CharacterController ctrl;
    public Vector3 respawnPos;

    private bool slippery;
    private bool hasDoubleJumpPower;
    private bool hasWallJumpPower;
    private bool canJumpHazard;
    private Transform player_trs;
    /// <summary>
    /// ChangePlayerSpeed multiplies this value, so repeated calls compound; only ResetPlayerMods
    /// restores 1.7.
    /// </summary>
    private float speed_mult = 1.7f;
    public float knockbackForce = 0.8f;
    private Vector3 last_position;
    private Vector3 input_forward;
    private Vector3 input_right;
    private bool can_jump;
    /// <summary>
    /// Static, so in_air and on_wall are shared by every instance and readable by other classes.
    /// </summary>
    public static bool in_air;
    public static bool on_wall;
    private Vector3 wall_normal;

    private Cinemachine.CinemachineBrain cameraBrain;

    private void Awake() {
        ctrl = gameObject.GetComponent<CharacterController>();
        player_trs = gameObject.transform;
        slippery = false;
        canJumpHazard = true;
        slippery_move_vector = Vector3.zero;
        // Needs a scene object named "Main Camera" that has a CinemachineBrain, or Awake throws.
        cameraBrain = GameObject.Find("Main Camera").GetComponent<Cinemachine.CinemachineBrain>();
        input_forward = player_trs.forward;
        // With forward (0,0,1), Cross(forward, down) gives (1,0,0), the rightward direction on the
        // ground plane.
        input_right = Vector3.Cross(input_forward, Vector3.down);
        can_jump = true;
        on_wall = false;
        hasDoubleJumpPower = false;
        hasWallJumpPower = false;
        respawnPos = gameObject.transform.position;
    }

    private void Update() {
        Cinemachine.ICinemachineCamera camera = cameraBrain.ActiveVirtualCamera;
        // The active virtual camera must have a LookAt target; direction runs from the camera
        // toward that target.
        Vector3 camera_forward = (camera.LookAt.position - camera.VirtualCameraGameObject.transform.position).normalized;
        float xMove = Input.GetAxis("Horizontal");
        float zMove = Input.GetAxis("Vertical");

        if (!HealthSystem.isDead) {
        if (((xMove != 0) || (zMove != 0)) && (!in_air)) {
                FindObjectOfType<AudioManager>().Play("Run");
            } else {
        FindObjectOfType<AudioManager>().Stop("Run");
        }

        // Jump
            if (Input.GetButtonDown("Jump")) {
                // A ground jump sets 5.75. One air jump of 3.5 is allowed only with double jump,
                // and can_jump comes back on landing or a wall jump; canJumpHazard blocks both.
                if (ctrl.isGrounded && canJumpHazard) {
                    FindObjectOfType<AudioManager>().Play("Jump");
                    v_move_vector.y = 5.75f;

                } else if (can_jump && canJumpHazard && hasDoubleJumpPower) {
                    v_move_vector.y = 3.5f;
                    can_jump = false;
                }
            }

        // Maps input onto world x/z using the previous frame's camera basis, since input_forward
        // is refreshed below. With forward (0,0,1), xFor = 1.7·xMove and zFor = 1.7·zMove.
        float xFor = speed_mult * (xMove * Vector3.Dot(input_right, Vector3.right) + zMove * Vector3.Dot(input_forward, Vector3.right));
        float zFor = speed_mult * (zMove * Vector3.Dot(input_forward, Vector3.forward) + xMove * Vector3.Dot(input_right, Vector3.forward));

        v_input += new Vector3(xFor, 0.0f, zFor);
        // new_pos is only a look target; it is never assigned to the transform.
        Vector3 new_pos = player_trs.position + new Vector3(xFor + v_move_vector.x, 0.0f, zFor + v_move_vector.z);

        // If on wall, look away from wall
        if (on_wall) {
            // Aims at −wall_normal, into the wall, so −forward in the wall jump below points out
            // along the normal.
            new_pos = player_trs.position + new Vector3(-wall_normal.x, 0.0f, -wall_normal.z);
        }

        // Skips LookAt when there is no horizontal offset, keeping the last facing.
        if (new_pos != player_trs.position) { 
            player_trs.LookAt(new_pos);
        }

        input_forward = new Vector3(camera_forward.x, 0.0f, camera_forward.z).normalized;
        input_right = Vector3.Cross(input_forward, Vector3.down);
        v_move_vector += new Vector3(0.0f, a_g * Time.deltaTime, 0.0f);
        // A wall jump sets y to 3.2 and pushes 3.2 away from the wall. Without a jump press, the
        // player slides down at a fixed 1.1 and input is dropped.
        if (hasWallJumpPower && on_wall) {
                if (Input.GetButtonDown("Jump")) {
                    v_move_vector.y = 3.2f;
                    v_move_vector += -player_trs.forward * 3.2f;
                    Debug.Log(v_move_vector);
                    on_wall = false;
                    if (hasDoubleJumpPower) {
                        can_jump = true;
                    }
                } else {
                    v_move_vector = new Vector3(0.0f, -1.1f, 0.0f);
                    v_input = Vector3.zero;
                }

            } else if (!hasWallJumpPower && on_wall) {
                on_wall = false;
            }

        ctrl.Move((v_move_vector * Time.deltaTime) + (v_input * Time.deltaTime));
        v_input.x *= 0.4f;
        v_input.z *= 0.4f;
        if (System.Math.Abs(v_input.x) < 0.1f) {
            v_input.x = 0;
        }

        if (System.Math.Abs(v_input.z) < 0.1f) {
            v_input.z = 0;
        }

        // Grounded horizontal speed keeps 70% per frame; in the air it keeps 99.99%. A 3.2 push on
        // the ground goes 3.2 → 2.24 → 1.57…, and anything under 0.1 snaps to 0. Both rates are
        // per frame, so they depend on frame rate.
        if (ctrl.isGrounded) {
            v_move_vector.x *= 0.7f;
            v_move_vector.z *= 0.7f;
            if (System.Math.Abs(v_move_vector.x) < 0.1f) {
                v_move_vector.x = 0;
            }

            if (System.Math.Abs(v_move_vector.z) < 0.1f) {
                v_move_vector.z = 0;
            }
        } else {
            v_move_vector.x *= (0.9999f);
            v_move_vector.z *= (0.9999f);
            if (System.Math.Abs(v_move_vector.x) < 0.1f) {
                v_move_vector.x = 0;
            }

            if (System.Math.Abs(v_move_vector.z) < 0.1f) {
                v_move_vector.z = 0;
            }
        }


        
        if (slippery) {
            // Strong input (any axis at ±0.8 or more) records a 0.8-scaled camera-relative slide
            // direction. With weaker input on the ground, that direction is added to v_move_vector
            // each frame and decays by 0.999 until its magnitude reaches 0.5 or less.
            if (zMove >= 0.8f | zMove <= -0.8f | xMove >= 0.8f | xMove <= -0.8f) {
                slippery_move_vector = new Vector3((xMove * Vector3.Dot(input_right, Vector3.right) + zMove * Vector3.Dot(input_forward, Vector3.right)) * 0.8f, 0, (zMove * Vector3.Dot(input_forward, Vector3.forward) + xMove * Vector3.Dot(input_right, Vector3.forward)) * 0.8f);
            } else {
                if (ctrl.isGrounded) {
                    v_move_vector = slippery_move_vector + v_move_vector;
                    slippery_move_vector = 0.999f * slippery_move_vector;
                    if (slippery_move_vector.magnitude <= 0.5f) {
                        slippery_move_vector = Vector3.zero;
                    }
                }
            }
        }
        

        // Checked after Move, so it reflects this frame's motion. Landing zeroes vertical speed,
        // restores the air jump and ends wall contact.
        if (ctrl.isGrounded) {
                v_move_vector.y = 0.0f;
                in_air = false;
                can_jump = true;
                on_wall = false;
            } else {
                in_air = true;
            }

            last_position = player_trs.position;

        }

        
    }

    private void FixedUpdate() {
        if (on_wall) {
            Vector3 raydir = -wall_normal;
            // Releases the wall once no collider lies within 0.5 units in the wall's direction.
            if (!Physics.Raycast(player_trs.position, raydir, 0.5f)) {
                on_wall = false;
            }
        }
    }

    void OnControllerColliderHit(ControllerColliderHit hit) {
        // Clings only while airborne and falling, against a surface whose normal has no upward
        // part, and when facing into it within about 37° (dot < −0.8).
        if ((!ctrl.isGrounded) && (!on_wall) && (v_move_vector.y < 0.0f) && (hit.normal.y < 0.001f) && (Vector3.Dot(player_trs.forward, hit.normal) < -0.8f)) {
            if (hasWallJumpPower) {
                on_wall = true;
                wall_normal = hit.normal;
            }
        }
    }

    // Unity Event System
    private void OnTriggerEnter(Collider other) {
    }

    /// <summary>
    /// Example: 1.7 × 0.5 × 0.5 gives 0.425 after two calls with 0.5.
    /// </summary>
    public void ChangePlayerSpeed(float speedModifier) {
        speed_mult *= speedModifier;
    }

    public void CanPlayerJump(bool canJumpChange) {
        canJumpHazard = canJumpChange;
    }

    public void OnSlippery(bool onSlipperyChange) {
        slippery = onSlipperyChange;
    }

    public void ResetPlayerMods() {
        speed_mult = 1.7f;
        slippery = false;
        canJumpHazard = true;
        slippery_move_vector = Vector3.zero;
    }

    /// <summary>
    /// Moves immediately by a fixed displacement; no velocity is left behind.
    /// </summary>
    public void Knockback(Vector3 knockbackDir) {
        ctrl.Move(knockbackDir * knockbackForce);
    }

    /// <summary>
    /// Bounces 2 units up only if Jump is held at the moment of the call.
    /// </summary>
    public void JumpedOnEnemy()
    {
        if (Input.GetButton("Jump"))
            ctrl.Move(new Vector3(0, 2, 0));
    }

    public void hasDoubleJump() {
        hasDoubleJumpPower = true;
    }

    public void hasNoDoubleJump() {
        hasDoubleJumpPower = false;
    }

    public void hasWallJump() {
        hasWallJumpPower = true;
    }

    public void Respawn() {
        v_move_vector = new Vector3(0.0f, 0.0f, 0.0f);
        slippery_move_vector = Vector3.zero;
        // The controller is disabled before the position is written so it does not interfere with
        // the teleport.
        ctrl.enabled = false;
        ctrl.transform.position = respawnPos;
        GetComponent<HealthSystem>().ResetHealth();
    }

    public void SetRespawnPoint(Vector3 pos) {
        // Setting the same point again spawns no new particle.
        if (respawnPos != pos) {
            respawnPos = pos;
            StartCoroutine(MakeCheckpointParticle());

        }

    }

    private IEnumerator MakeCheckpointParticle() {
            // Loads the "CheckpointPFX" addressable and spawns it at the player's position once
            // the load finishes, if it returns an object.
            UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> handle = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>("CheckpointPFX");
            yield return handle;
            if (handle.Result != null) {
                    GameObject.Instantiate(handle.Result, gameObject.transform.position, Quaternion.identity);
                }
            yield break;
        }



}

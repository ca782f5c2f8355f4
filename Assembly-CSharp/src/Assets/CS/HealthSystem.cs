using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

public class HealthSystem : MonoBehaviour
{
    public int maxHealth = 4;
    /// <summary>
    /// Static, so it is shared by every HealthSystem; Start resets it from maxHealth.
    /// </summary>
    public static int health = 4;
    public float invincibilityTime = 1f;
    public float force = 3f;

    public GameObject loseObject;
    public TextMeshProUGUI healthText;

    public bool isChallengeLevel;

    private int charIndex;
    private bool damaged;
    private bool killEnemy;

    /* (start) finds the lose text for respawn page and initializes health */
    void Start()
    {
        isDead = false;
        health = maxHealth;

        // Looks up the normal canvas path first, then the challenge-level canvas path.
        if (loseObject == null)
        {
            loseObject = GameObject.Find("Canvas/Die/DieMenu");
    
            if(loseObject == null)
            {
                loseObject = GameObject.Find("ChallengLevelCanvas/Die/DieMenu");
            }
        }

        if (healthText == null)
        {
            GameObject healthObj = GameObject.Find("Canvas/UI/Health");
                
            if (healthObj == null)
            {
                healthObj = GameObject.Find("ChallengLevelCanvas/UI/Health");
                
            }

            // One of the two Health paths must exist, otherwise healthObj is null here.
            healthText = healthObj.GetComponent<TextMeshProUGUI>();
        }

        InitializeHealthDisplay();

        damaged = false;
        killEnemy = false;

        // The saved character index chooses between female and male hurt and death sounds.
        charIndex = PlayerPrefs.GetInt("currentCharacter");

        Scene scene = SceneManager.GetActiveScene();
        // A scene name containing "Challenge" switches death to immediate respawn.
        if(scene.name.Contains("Challenge"))
        {
            isChallengeLevel = true;
        }
    }

    /* (OnControllerColliderHit) Called when character controller collides script to see if it is an enemy that damaged the player */
    /* collision - set of info gathered during the collision w/ controller */
    void OnControllerColliderHit(ControllerColliderHit collision)
    {
        /* if the controller has hit an enemy (tag in unity) */
        if(collision.gameObject.tag == "Enemy")
        {
            /*  if the player is not 'damaged' currently (iterative frame immediately following initial damage) */
            if(!damaged && health > 0)
            {
                /*  create an ray in an arbitrary direction (straight angle down) to find object the player collided with
                    this ray creates a line of sight and checks if the object is an enemy*/
                RaycastHit rayHit;
                /* if the enemy can be killed and the player is above the killable object, kill it */
                if (killEnemy == true)
                {
                    /* More robust - don't rely on passed-in collision object as it can pass non-enemy object */
                    if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out rayHit, 2f) && rayHit.collider.gameObject.tag == "Enemy")
                    {
                        // Five rays of length 2 are tried in order: local down, then down tilted
                        // 0.1 toward -x, +x, -z and +z; the first to hit an Enemy stomps it and no
                        // damage is taken.
                        rayHit.collider.gameObject.GetComponent<EnemyController>().JumpedOn();
                        gameObject.GetComponent<player_1_move_input>().JumpedOnEnemy();
                    }
                    else if (Physics.Raycast(transform.position, new Vector3(-0.1f, -1f, 0), out rayHit, 2f) && rayHit.collider.gameObject.tag == "Enemy")
                    {
                        rayHit.collider.gameObject.GetComponent<EnemyController>().JumpedOn();
                        gameObject.GetComponent<player_1_move_input>().JumpedOnEnemy();
                    }
                    else if (Physics.Raycast(transform.position, new Vector3(0.1f, -1f, 0), out rayHit, 2f) && rayHit.collider.gameObject.tag == "Enemy")
                    {
                        rayHit.collider.gameObject.GetComponent<EnemyController>().JumpedOn();
                        gameObject.GetComponent<player_1_move_input>().JumpedOnEnemy();
                    }
                    else if (Physics.Raycast(transform.position, new Vector3(0, -1f, -0.1f), out rayHit, 2f) && rayHit.collider.gameObject.tag == "Enemy")
                    {
                        rayHit.collider.gameObject.GetComponent<EnemyController>().JumpedOn();
                        gameObject.GetComponent<player_1_move_input>().JumpedOnEnemy();
                    }
                    else if (Physics.Raycast(transform.position, new Vector3(0, -1f, 0.1f), out rayHit, 2f) && rayHit.collider.gameObject.tag == "Enemy")
                    {
                        rayHit.collider.gameObject.GetComponent<EnemyController>().JumpedOn();
                        gameObject.GetComponent<player_1_move_input>().JumpedOnEnemy();
                    }
                    else
                    {
                        // No enemy was found below, so the contact counts as a side hit: one
                        // health lost, invulnerability started and the player knocked back.
                        health -= 1;
                        UpdateHealthDisplay();

                        StartCoroutine(Invulnerability());

                        // Knockback points from the contact point toward the player, normalized to
                        // length 1.
                        Vector3 direction = transform.position - collision.point;
                        direction = direction.normalized;

                        gameObject.GetComponent<player_1_move_input>().Knockback(direction);
                    }
                }
                else
                {
                    health -= 1;
                    UpdateHealthDisplay();

                    StartCoroutine(Invulnerability());
                    StartCoroutine(MakeHurtParticle());

                    Vector3 direction = transform.position - collision.point;
                    direction = direction.normalized;
                    
                    gameObject.GetComponent<player_1_move_input>().Knockback(direction);
                }
            }
        }
        else if (collision.gameObject.tag == "Lethal")
        {
            // Lethal contact skips the health > 0 check because SetZeroHealth only acts while
            // health is above zero; invulnerability still blocks it.
            if (!damaged)
            {
                SetZeroHealth();
            }
        }
        else if(collision.gameObject.tag == "Sword")
        {
            // Sword hits cost one health with no knockback.
            if (!damaged && health > 0)
            {
                health -= 1;
                UpdateHealthDisplay();

                StartCoroutine(Invulnerability());
                StartCoroutine(MakeHurtParticle());
            }
        }
    }

    /* (FixedUpdate) Called at fixed time intervals to see if new health information needs to be updated */
    /* creates ray lines of sight in 4 specific directions to see if any of them are objects to kill the player */
    void FixedUpdate()
    {
        // Length-1 rays around the player catch enemies without a collision; at most one hit per
        // step, and Invulnerability sets damaged so later steps skip until it expires.
        if (!damaged && health > 0)
        {
            RaycastHit rayHit;
            if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.right), out rayHit, 1f) && rayHit.collider.gameObject.tag == "Enemy")
            {
                health -= 1;
                UpdateHealthDisplay();
                StartCoroutine(Invulnerability());
                StartCoroutine(MakeHurtParticle());
            }
            else if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.left), out rayHit, 1f) && rayHit.collider.gameObject.tag == "Enemy")
            {
                health -= 1;
                UpdateHealthDisplay();
                StartCoroutine(Invulnerability());
                StartCoroutine(MakeHurtParticle());
            }
            else if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.left), out rayHit, 1f) && rayHit.collider.gameObject.tag == "Enemy")
            {
                health -= 1;
                UpdateHealthDisplay();
                StartCoroutine(Invulnerability());
                StartCoroutine(MakeHurtParticle());
            }
            else if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out rayHit, 1f) && rayHit.collider.gameObject.tag == "Enemy")
            {
                health -= 1;
                UpdateHealthDisplay();
                StartCoroutine(Invulnerability());
                StartCoroutine(MakeHurtParticle());
            }
            else if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.back), out rayHit, 1f) && rayHit.collider.gameObject.tag == "Enemy")
            {
                health -= 1;
                UpdateHealthDisplay();
                StartCoroutine(Invulnerability());
                StartCoroutine(MakeHurtParticle());
            }
        }
    }

    /* (UpdateHealthDisplay) Updates health UI & lose screen after health has been taken */
    void UpdateHealthDisplay()
    {
        healthText.text = "X " + health.ToString();

        if (health <= 0)
        {
            // Character indices 1, 5 and 6 use the female clips; all others use the male clips.
            if (charIndex == 1 || charIndex == 5 || charIndex == 6)
            {
                FindObjectOfType<AudioManager>().Play("DieFemale");
                FindObjectOfType<AudioManager>().Stop("Run");
            }
            else
            {
                FindObjectOfType<AudioManager>().Play("DieMale");
                FindObjectOfType<AudioManager>().Stop("Run");
            }
            StartCoroutine(MakeDeathParticle());

            // In a challenge level the player respawns at once; otherwise after 2 seconds the die
            // menu opens and time stops.
            if (isChallengeLevel)
            {
                gameObject.GetComponent<player_1_move_input>().Respawn();
                StartCoroutine(ChallengeDieTime());
            }
            else
            {
                StartCoroutine(DieTime());
            }

            PlayerDied.Invoke();
        }
        else
        {
            if (charIndex == 1 || charIndex == 5 || charIndex == 6)
            {
                FindObjectOfType<AudioManager>().Play("HurtFemale");
            }
            else
            {
                FindObjectOfType<AudioManager>().Play("HurtMale");
            }
        }
    }

    /* (restoreHealth) Increase health by 1, caps at max health for level */
    public bool restoreHealth()
    {
        // Returns false and leaves health unchanged when already full, so the caller can tell
        // whether the pickup was used.
        bool restored = health < maxHealth;

        if (restored)
        {
            health++;
            UpdateHealthDisplay();
        }

        return restored;
    }

    /* (restoreAllHealth) Increase health by all missing hp, caps at max health for level */
    public bool restoreAllHealth()
    {
        bool restored = health < maxHealth;

        if (restored)
        {
            health = maxHealth;
            UpdateHealthDisplay();
        }

        return restored;
    }

    /* (increaseMaxHealth) Increase maxHealth by 1, also increase current health by 1 */
    public void increaseMaxHealth()
    {
        // Both rise together so the missing amount stays the same: 3 of 4 becomes 4 of 5.
        maxHealth += 1;
        health += 1;
        UpdateHealthDisplay();
    }

    /* (SetZeroHealth) Sets health to zero (probably upon collision with a lethal object) */
    public void SetZeroHealth()
    {
        if(health > 0)
        {
            health = 0;
            UpdateHealthDisplay();
        }
    }

    /* (canKillEnemy) Let damage dealer know that enemy is killable */
    public void canKillEnemy()
    {
        killEnemy = true;
    }

    /* (canNotKillEnemy) Let damage dealer know that enemy is not killable */
    public void canNotKillEnemy()
    {
        killEnemy = false;
    }

    /* (ResetHealth) Resetscurrent and max health */
    public void ResetHealth()
    {
        // Resets to a fixed 4, not the inspector value of maxHealth.
        maxHealth = 4;
        health = maxHealth;
        UpdateHealthDisplay();
    }

    /* (InitializeHealthDisplay) Updates health UI initially (potentially unecessary since I now load into scenes instead of reinitialize them) */
    void InitializeHealthDisplay()
    {
        healthText.text = "X " + health.ToString();

        // Start sets health from maxHealth just before this, so this branch only runs when
        // maxHealth is 0 or less.
        if (health <= 0)
        {
            StartCoroutine(DieTime());
        }
    }

    /* Coroutines */

    /* (Invulnerability) Pauses for the designated time in the inspector after damaged (by enemies) to avoid a tick of damage */
    private IEnumerator Invulnerability()
    {
        damaged = true;

        // WaitForSeconds uses scaled time, so invulnerability does not count down while timeScale
        // is 0.
        yield return new WaitForSeconds(invincibilityTime);

        damaged = false;
    }

    /* (DieTime) Pauses for two seconds after death, then lets the player select a new level or restart */
    private IEnumerator DieTime()
    {   
        yield return new WaitForSeconds(2f);

        Cursor.visible = true;

        loseObject.SetActive(true);
        // Scaled time stops here; Resume, Restart and Loader.Start set it back to 1.
        Time.timeScale = 0;
    }

    /* (ChallengeDieTime) Main functionality is to toggle character control after being respawned in a challenge level - then reflag for control at the end */
    private IEnumerator ChallengeDieTime()
    {
        /* This also serves as a visual info panel for player challenges, but just withholding control */
        loseObject.SetActive(true);

        CharacterController cc = gameObject.GetComponent<CharacterController>();

        /* All of this is to trick the lever placement unity does at runtime - ensures the player spawns smoothly without noticably falling */
        yield return new WaitForSeconds(0.06f);
        // The controller is briefly enabled then disabled in 0.06 second steps, and stays disabled
        // for 2 seconds so the player cannot move while the panel shows.
        cc.enabled = true;
        yield return new WaitForSeconds(0.06f);
        cc.enabled = false;
        yield return new WaitForSeconds(2f);
        
        loseObject.SetActive(false);
        cc.enabled = true;
    }

    /* (MakeDeathParticle) Loads the pfx for death if not loaded, and initiates it at the player position */
    private IEnumerator MakeDeathParticle()
    {
        // The Addressables key "DeathPFX" is loaded on each call; a null result spawns nothing.
        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>("DeathPFX");

        yield return handle;

        GameObject go = handle.Result;

        if (go != null)
        {
            Instantiate(go, this.gameObject.transform.position, Quaternion.identity);
        }
    }

    /* (MakeHurtParticle) Loads the pfx for hurting if not loaded, and initiates it at the player position */
    private IEnumerator MakeHurtParticle()
    {
        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>("HurtPFX");

        yield return handle;

        GameObject go = handle.Result;

        if (go != null)
        {
            Instantiate(go, this.gameObject.transform.position, Quaternion.identity);
        }
    }

    public static event System.Action PlayerDied;

    public static bool isDead;

}

/*
 * Moves a third-person character with a CharacterController. Movement is relative to the current
 * main camera, turning is smoothed, and gravity and jumping are handled by hand. Animator flags
 * and triggers are set from the input. One instance persists across scene loads, and each scene's
 * SceneChanger reports a spawn point through SetSpawnPoint. The next Update then teleports the
 * character to that point. The events DeskEvent and HackatronEvent fire when Return is pressed
 * while the matching isAt flag is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ThirdPersonMovement : MonoBehaviour
{

    private Animator _animator;
    public float speed = 2f;
    public CharacterController controller;
    public float turnSmoothTime = 0.1f;
    /// <summary>
    /// Velocity state kept between frames for SmoothDampAngle. It must persist from one frame to
    /// the next, or the turn restarts each frame.
    /// </summary>
    float turnSmoothVelocity;
    public Transform cam;
    public bool playerMoving;
    [SerializeField] public float jumpHeight = 0.5f;
    [SerializeField] private float gravityValue = -9.81f;
    /// <summary>
    /// Only the y component is used. It builds up gravity and jump speed across frames.
    /// </summary>
    private Vector3 playerVelocity;
    public bool groundedPlayer;
    [SerializeField] private float collisionFixForce = -0.5f;
    public bool isAtKeyboard;
    public bool isAtHackatron;
    public event System.Action DeskEvent;
    public event System.Action HackatronEvent;

    public static ThirdPersonMovement Instance;
    public SceneChanger sceneChanger;
    public bool PlayerSpawned;
    public Vector3 SpawnPoint;
    public GameObject playerText;
    /// <summary>
    /// Not read or written in this class.
    /// </summary>
    private float verticalVelocity;

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    // Start is called before the first frame update
    void Start()
    {
        if(Instance == null)
        {

            // The first instance survives scene loads. A later duplicate is destroyed, but the
            // rest of Start still runs.
            DontDestroyOnLoad(gameObject);
            Instance = this;
        } else if(Instance != this)
        {
            Destroy(gameObject);
        }
        GameObject sceneChangerObject = GameObject.FindWithTag("SceneChanger");
        if(sceneChangerObject != null)
        {
            // This writes through Instance, so a duplicate that is being destroyed still connects
            // the surviving character to the new scene's SceneChanger.
            Instance.sceneChanger = sceneChangerObject.GetComponent<SceneChanger>();
            Instance.sceneChanger.SpawnEvent += Instance.SetSpawnPoint;
        }
        PlayerSpawned = false;
    }
    void OnEnable() {
        SceneManager.sceneLoaded += PlayerOnSceneLoaded;
    }
    void OnDisable() {
        SceneManager.sceneLoaded -= PlayerOnSceneLoaded;
    }
    void PlayerOnSceneLoaded(Scene scene, LoadSceneMode mode) {
        Debug.Log(SceneManager.GetActiveScene().name + " Player Scene Loaded");
        // The camera reference is refreshed on every scene load, because each scene brings its own
        // main camera. If none is tagged, the old reference is kept.
        GameObject cameraObject = GameObject.FindWithTag("MainCamera");
        if(cameraObject != null) {
            cam = cameraObject.transform;
        }
    }
    public void SetSpawnPoint(Vector3 spawnPoint)
    {
        PlayerSpawned = true;
        SpawnPoint = spawnPoint;
    }

    // Update is called once per frame
    void Update()
    {
        // If a spawn point has been set then move the character to that position
        if(PlayerSpawned)
        {
            // A pending spawn point takes the whole frame: the character is placed there, and the
            // frame's input and gravity are skipped.
            Debug.Log(gameObject.GetInstanceID().ToString() + " LateUpdate SetSpawnPoint" + this.gameObject.transform.position.ToString() + " " + SpawnPoint.ToString());
            this.gameObject.transform.position = SpawnPoint;
            PlayerSpawned = false;
            return;
        }

        playerMoving = false;
        groundedPlayer = controller.isGrounded;
        // When grounded, the downward speed is reset to collisionFixForce, -0.5 by default. This
        // keeps gravity from building without limit while the character stays pressed to the
        // ground.
        if (groundedPlayer && playerVelocity.y < 0)
        {
            playerVelocity.y = collisionFixForce;
        }

        float horizontal = Input.GetAxisRaw("Horizontal");
        float vertical = Input.GetAxisRaw("Vertical");

        // Normalizing keeps diagonal input at the same speed. For example, (1,0,1) becomes about
        // (0.707,0,0.707), with a magnitude of 1.
        Vector3 direction = new Vector3(horizontal, 0, vertical).normalized;
        // With no camera found, the character does not move or turn, but gravity and the actions
        // below still apply.
        if (cam != null)
        {
            if (direction.magnitude >= 0.1f)
            {
                playerMoving = true;
                // The input angle is added to the camera's yaw. For example, pressing right gives
                // Atan2(1,0) = 90°, and with a camera yaw of 30° the target is 120°.
                float targetAngle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg + cam.eulerAngles.y;
                float angle = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetAngle, ref turnSmoothVelocity, turnSmoothTime);
                transform.rotation = Quaternion.Euler(0f, angle, 0f);

                Vector3 moveDirection = Quaternion.Euler(0f, targetAngle, 0f) * Vector3.forward;
                controller.Move(moveDirection.normalized * speed * Time.deltaTime);
            }
            // The label is rotated to look along the line from the child camera to itself, so it
            // faces the same way as that camera.
            playerText.transform.rotation = Quaternion.LookRotation(playerText.transform.position - gameObject.GetComponentInChildren<Camera>().transform.position);
        }
        
        _animator.SetBool("IsPlayerMoving", playerMoving);

        if (Input.GetKeyUp(KeyCode.C))
        {
            Debug.Log("Action Pickup");
            _animator.SetTrigger("PlayerPickup");
        }

        if (Input.GetKeyDown(KeyCode.Z))
        {
            _animator.SetTrigger("PlayerWave");
        }

        if (isAtKeyboard && Input.GetKeyDown(KeyCode.Return))
        {
            _animator.SetTrigger("PlayerType");
            DeskEvent?.Invoke();
        }

        // These checks are separate ifs, so with both flags set a single Return fires both events.
        if (isAtHackatron && Input.GetKeyDown(KeyCode.Return))
        {
            _animator.SetTrigger("PlayerType");
            HackatronEvent?.Invoke();
        }

        if (Input.GetButtonDown("Jump") && groundedPlayer)
        {
            // The jump gives an upward speed of √(jumpHeight × -3 × gravity). With the defaults
            // that is √(0.5 × 3 × 9.81) ≈ 3.84.
            playerVelocity.y += Mathf.Sqrt(jumpHeight * -3.0f * gravityValue);
        }

        // Gravity is applied every frame: velocity changes by g·dt, then the character moves by
        // velocity·dt.
        playerVelocity.y += gravityValue * Time.deltaTime;
        controller.Move(playerVelocity * Time.deltaTime);
    }
}

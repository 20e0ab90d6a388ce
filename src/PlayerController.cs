/*
 * Drives the player each frame from the generated input actions. It toggles pause and the
 * GameController's pause menu, moves the CharacterController, and grabs or releases a body by
 * setting _GrabJoint's connected body. It also turns the player toward the mouse or stick
 * direction. The input actions are created in Awake and enabled only while the component is
 * enabled.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    public float _Speed = 20;
    private AudioSource _AudioSource;

    private CharacterController _CharacterController;


    private PlayerInputActions _Input;

    public Camera _MainCamera;
    public float _SprintSpeed = 0;

    public Collider _GrabCollider;
    public Joint _GrabJoint;

    private Vector2 _MovementInput;
    private LayerMask _InteractionMask;

    private bool _CanGrab;
    private bool GrabButtonDown;
    private bool _GrabButtonHeld;

    private bool PauseButtonState;
    private bool IsPaused;
    private bool PauseIsPressed;

    public AudioClip _PickUpSound;
    public AudioClip _DropSound;


    private void Awake()
    {
        _CharacterController = GetComponent<CharacterController>();
        _AudioSource = GetComponent<AudioSource>();
        _Input = new PlayerInputActions();

        _InteractionMask = LayerMask.GetMask("Grabbable");
    }
    /// <summary>
    /// Treats an axis as pressed only above 0.99, so a half-pulled trigger counts as released.
    /// </summary>
    bool InputFloatToBool(float input)
    {
        if (input > 0.99f)
        {
            return true;
        } else
        {
            return false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        

        // PauseIsPressed makes this fire once per press; it clears only once the button reads
        // released again.
        if (InputFloatToBool(_Input.Player.GetMenu.ReadValue<float>()) && !PauseIsPressed)
        {
            PauseIsPressed = true;
            // If time is running it is frozen and the menu shown; if already frozen, time is
            // restored and the menu hidden.
            IsPaused = Time.timeScale != 0;

            if (IsPaused)
            {
                Time.timeScale = 0;
                FindObjectOfType<GameController>().PauseMenu.SetActive(true);
            }

            if (!IsPaused)
            {
                Time.timeScale = 1;
                FindObjectOfType<GameController>().PauseMenu.SetActive(false);
            }



        } else if (!InputFloatToBool(_Input.Player.GetMenu.ReadValue<float>()))
        {
            PauseIsPressed = false;
        }

        


        
        _MovementInput = _Input.Player.Move.ReadValue<Vector2>();
        // Stick x maps to world x and stick y to world z; SimpleMove takes units per second and
        // adds gravity, so no deltaTime is applied.
        Vector3 move = new Vector3(_MovementInput.x, 0, _MovementInput.y) * _Speed;
        _CharacterController.SimpleMove(move);

        Vector3 RaycastOffset = transform.position + new Vector3(0,-0.5f,0);
        Vector3 PickupPos = transform.TransformPoint(new Vector3(1.5f, -0.5f, 0));
        

        Debug.DrawRay(RaycastOffset, transform.right, Color.red, 0.01f);
        Debug.DrawRay(PickupPos, -transform.up, Color.red, 0.01f);

        // Acts on the frame Fire reaches 1; the pickup sound plays even if neither ray hits.
        if (_Input.Player.Fire.ReadValue<float>() == 1 && !GrabButtonDown)
        {
            _AudioSource.PlayOneShot(_PickUpSound);

            // FIRE
            GrabButtonDown = true;
            RaycastHit hit;
            // First a 3-unit ray along transform.right from half a unit below the centre, then a
            // 3-unit ray straight down from 1.5 units to the right, both limited to the Grabbable
            // layer.
            if (Physics.Raycast(new Ray(RaycastOffset, transform.right), out hit, 3, _InteractionMask))
            {
                AttachItem(hit);
            }
            else if (Physics.Raycast(new Ray(PickupPos, -transform.up), out hit, 3, _InteractionMask))
            {
                AttachItem(hit);
            }
        }

        // Release needs Fire to read exactly 0 and always plays the drop sound, even when nothing
        // was held.
        if (_Input.Player.Fire.ReadValue<float>() == 0 && GrabButtonDown)
        {
            DetachItem();
            GrabButtonDown = false;
        }


       


        if (_Input.Player.Look.activeControl != null)
        {
            // The mouse position is compared with the player's screen position; the angle from
            // screen right is negated and applied as yaw.
            if (_Input.Player.Look.activeControl.name == "position") 
            {
                Vector3 MouseLook = _Input.Player.Look.ReadValue<Vector2>();

                MouseLook.z = Vector3.Distance(_MainCamera.gameObject.transform.position, transform.position);
                Vector3 ObjectPosition = Camera.main.WorldToScreenPoint(transform.position);

                MouseLook.x = MouseLook.x - ObjectPosition.x;
                MouseLook.y = MouseLook.y - ObjectPosition.y;

                var angle = Mathf.Atan2(MouseLook.y, MouseLook.x) * Mathf.Rad2Deg;

                
                    transform.rotation = Quaternion.Euler(new Vector3(0, -angle, 0));
            } else
            {
                Vector2 JoystickLook = _Input.Player.Look.ReadValue<Vector2>();
                float angle = Mathf.Atan2(JoystickLook.y, JoystickLook.x) * Mathf.Rad2Deg;

                transform.rotation = Quaternion.Euler(0, -angle, 0);

                Debug.Log("Spin");
            }
            
        }
    }
    private void AttachItem(RaycastHit hit)
    {

        _GrabJoint.connectedBody = hit.rigidbody;
        // The anchor is stored in the joint's own local space.
        _GrabJoint.anchor = _GrabJoint.transform.InverseTransformPoint(hit.point);
    }
    private void DetachItem()
    {
        _GrabJoint.connectedBody = null;

        _AudioSource.PlayOneShot(_DropSound);
    }
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        Rigidbody rigidBody = hit.collider.attachedRigidbody;
        // Kinematic or body-less colliders are ignored, as are hits while moving mostly downward,
        // such as landing on a body.
        if (rigidBody == null || rigidBody.isKinematic) return;

        if (hit.moveDirection.y < -0.3) return;

        Vector3 pushDirection = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
        // Sets, rather than adds, a horizontal velocity at half _Speed: 10 units per second when
        // _Speed is 20.
        rigidBody.velocity = pushDirection * (_Speed / 2);
    }

    public void OnChildTriggerEnter(Collider collider)
    {
    }
    public void OnChildTriggerExit(Collider collider)
    {
    }
    public void OnChildTriggerStay(Collider collider)
    {
        if (collider.CompareTag("Grabbable"))
        {

        }
    }

    /// <summary>
    /// Awake runs before OnEnable, so _Input already exists here.
    /// </summary>
    void OnEnable()
    {
        _Input.Enable();
    }

    void OnDisable()
    {
        _Input.Disable();
    }
}

// Stand-in for the Starter Assets first-person player: its inputs, the controller that moves it, and the
// receiver of the on-screen sticks' and buttons' output.
using UnityEngine;

namespace StarterAssets
{
    public class StarterAssetsInputs : MonoBehaviour
    {
        public Vector2 move, look;
        public bool jump, sprint;
        public bool analogMovement;
        /// <summary>
        /// Both flags are only stored in this stub, unlike Starter Assets, which locks the cursor
        /// on application focus from cursorLocked and passes mouse look on only when
        /// cursorInputForLook is set.
        /// </summary>
        public bool cursorLocked = true, cursorInputForLook = true;

        public void MoveInput(Vector2 newMoveDirection) => move = newMoveDirection;
        public void LookInput(Vector2 newLookDirection) => look = newLookDirection;
        public void JumpInput(bool newJumpState) => jump = newJumpState;
        public void SprintInput(bool newSprintState) => sprint = newSprintState;

        public void ResetInputs()
        {
            move = look = Vector2.zero;
            jump = sprint = false;
        }
    }

    /// <summary>Hands what the on-screen controls output to the player's inputs.</summary>
    public class UICanvasControllerInput : MonoBehaviour
    {
        public StarterAssetsInputs starterAssetsInputs;

        public void VirtualMoveInput(Vector2 virtualMoveDirection) => starterAssetsInputs.MoveInput(virtualMoveDirection);
        public void VirtualLookInput(Vector2 virtualLookDirection) => starterAssetsInputs.LookInput(virtualLookDirection);
        public void VirtualSprintInput(bool virtualSprintState) => starterAssetsInputs.SprintInput(virtualSprintState);
    }

    [RequireComponent(typeof(CharacterController))]
    public class FirstPersonController : MonoBehaviour
    {
        public float MoveSpeed = 4f, SprintSpeed = 6f, RotationSpeed = 1f, SpeedChangeRate = 10f;
        public float JumpHeight = 1.2f, Gravity = -15f, JumpTimeout = 0.1f;
        public bool Grounded = true;
        public float GroundedOffset = -0.14f, GroundedRadius = 0.5f;
        public LayerMask GroundLayers;
        /// <summary>The camera root: the look input drives its local pitch.</summary>
        public GameObject CinemachineCameraTarget;
        public float TopClamp = 90f, BottomClamp = -90f;

        const float TerminalVelocity = 53f;
        CharacterController controller;
        StarterAssetsInputs input;
        float speed, verticalVelocity, jumpTimeoutDelta;

        void Start()
        {
            controller = GetComponent<CharacterController>();
            input = GetComponent<StarterAssetsInputs>();
            jumpTimeoutDelta = JumpTimeout;
        }

        void Update()
        {
            if (controller == null || input == null) return;
            GroundedCheck();
            JumpAndGravity();
            Move();
        }

        void LateUpdate()
        {
            if (input == null || input.look.sqrMagnitude < 1e-4f) return;
            // Stand-in: look is taken as degrees per frame, times RotationSpeed; positive y looks up.
            transform.Rotate(0f, input.look.x * RotationSpeed, 0f);
            if (CinemachineCameraTarget == null) return;
            Transform target = CinemachineCameraTarget.transform;
            // Starter Assets instead keeps the pitch in its own field, adds look.y to it so
            // positive y looks down, and scales non-mouse look by deltaTime.
            float pitch = Mathf.DeltaAngle(0f, target.localEulerAngles.x) - input.look.y * RotationSpeed;
            target.localRotation = Quaternion.Euler(Mathf.Clamp(pitch, BottomClamp, TopClamp), 0f, 0f);
        }

        void GroundedCheck()
        {
            // A sphere at the feet against GroundLayers (the player's own colliders left out), or the last move landed.
            Vector3 sphere = transform.position - new Vector3(0f, GroundedOffset, 0f);
            // Starter Assets decides grounding by the sphere check alone, without isGrounded.
            Grounded = controller.isGrounded || Physics.CheckSphere(sphere, GroundedRadius, GroundLayers, QueryTriggerInteraction.Ignore, transform);
        }

        void JumpAndGravity()
        {
            float dt = Time.deltaTime;
            if (Grounded)
            {
                if (verticalVelocity < 0f) verticalVelocity = -2f;
                if (input.jump && jumpTimeoutDelta <= 0f)
                {
                    verticalVelocity = Mathf.Sqrt(JumpHeight * -2f * Gravity);
                    input.jump = false;
                    jumpTimeoutDelta = JumpTimeout;
                }
                else if (jumpTimeoutDelta > 0f) jumpTimeoutDelta -= dt;
            }
            else
            {
                jumpTimeoutDelta = JumpTimeout;
                input.jump = false;
            }
            verticalVelocity = Mathf.Max(verticalVelocity + Gravity * dt, -TerminalVelocity);
        }

        void Move()
        {
            float dt = Time.deltaTime;
            bool moving = input.move.sqrMagnitude > 1e-6f;
            float target = moving ? (input.sprint ? SprintSpeed : MoveSpeed) * (input.analogMovement ? Mathf.Clamp01(input.move.magnitude) : 1f) : 0f;
            speed = Mathf.Lerp(speed, target, 1f - Mathf.Exp(-SpeedChangeRate * dt));
            if (Mathf.Abs(speed - target) < 0.01f) speed = target;
            Vector3 direction = moving ? (transform.right * input.move.x + transform.forward * input.move.y).normalized : Vector3.zero;
            controller.Move(direction * (speed * dt) + Vector3.up * (verticalVelocity * dt));
        }
    }
}

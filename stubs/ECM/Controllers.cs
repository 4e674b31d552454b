// Stand-in for Easy Character Movement's character controllers (with the game's additions): drive the CharacterMovement toward the move direction of the "Horizontal"/"Vertical" input axes,
// running while the "Run" action is held, jumping while "Jump" is held and crouching or standing up at each press of "Crouch".
using ECM.Components;
using UnityEngine;

namespace ECM.Controllers
{
	public class BaseCharacterController : MonoBehaviour
	{
		const float Gravity = 9.81f;

		public float baseJumpHeight = 1.5f;

		bool m_Pause;
		Vector3 m_PausedVelocity;

		CharacterMovement m_Movement;

		public CharacterMovement movement => m_Movement != null ? m_Movement : m_Movement = GetComponent<CharacterMovement>();

		public Vector3 moveDirection { get; set; }

		public bool run { get; set; }

		public bool jump { get; set; }

		public bool crouch { get; set; }

		public bool isCrouching { get; private set; }

		public bool isJumping { get; private set; }

		public bool isGrounded => movement != null && movement.isGrounded;

		public bool isFalling => !isGrounded && movement != null && movement.velocity.y < 0f;

		public bool restoreVelocityOnResume = true;

		public bool pause
		{
			get => m_Pause;
			set
			{
				if (value == m_Pause) return;
				m_Pause = value;
				if (movement == null) return;
				movement.paused = value;
				if (value)
				{
					m_PausedVelocity = movement.velocity;
					movement.velocity = Vector3.zero;
				}
				else if (restoreVelocityOnResume) movement.velocity = m_PausedVelocity;
			}
		}

		protected virtual void Update()
		{
			Vector3 input = new Vector3(Input.GetAxisRaw("Horizontal"), 0f, Input.GetAxisRaw("Vertical"));
			moveDirection = input.magnitude > 1f ? input.normalized : input;
			Rewired.Player actions = Rewired.ReInput.players.GetPlayer(0);
			jump = !pause && actions.GetButton("Jump");
			if (!pause && actions.GetButtonDown("Crouch")) crouch = !crouch;
			isCrouching = crouch;
		}

		/// <summary>
		/// The desired speed here is a fixed 5 per second, while Easy Character Movement's
		/// controller takes it from its speed setting.
		/// </summary>
		protected virtual Vector3 DesiredVelocity() => moveDirection * 5f;

		protected virtual bool CanMove() => true;

		protected virtual void FixedUpdate()
		{
			if (pause || movement == null) return;
			if (isJumping && isGrounded && movement.velocity.y <= 0f) isJumping = false;
			if (!CanMove()) return;
			Vector3 v = movement.velocity, desired = DesiredVelocity();
			Vector3 change = new Vector3(desired.x - v.x, 0f, desired.z - v.z);
			float maxChange = (isGrounded ? 50f : 10f) * Time.deltaTime;
			if (change.magnitude > maxChange) change = change.normalized * maxChange;
			v += change;
			if (jump && isGrounded && !isJumping)
			{
				v.y = Mathf.Sqrt(2f * Gravity * baseJumpHeight);
				isJumping = true;
			}
			movement.velocity = v;
		}
	}

	public class BaseFirstPersonController : BaseCharacterController
	{
		public float runSpeedMultiplier = 2f;
		public float crouchSpeedMulti = 0.5f;
		public bool runToggled;

		float m_MovementPause = -1f;

		public bool isMoving => movement != null && new Vector3(movement.velocity.x, 0f, movement.velocity.z).magnitude > 0.1f;

		protected override void Update()
		{
			base.Update();
			run = Rewired.ReInput.players.GetPlayer(0).GetButton("Run");
		}

		// The game's addition: the controller stops driving the character for the given seconds (0: this step; negative: resumes).
		public void PauseMovement(float seconds) => m_MovementPause = seconds;

		protected override bool CanMove()
		{
			if (m_MovementPause < 0f) return true;
			m_MovementPause -= Time.deltaTime;
			return false;
		}

		protected override Vector3 DesiredVelocity()
		{
			float speed = 5f * (run ? runSpeedMultiplier : 1f) * (isCrouching ? crouchSpeedMulti : 1f);
			return transform.TransformDirection(moveDirection) * speed;
		}
	}
}

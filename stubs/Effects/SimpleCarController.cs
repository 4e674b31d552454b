// Stand-in for BoneCracker Simple Car Controller: the drivetrain drives the car that the car camera follows from the driver's input axes ("Vertical": throttle ahead, brake and
// then reverse back; "Horizontal": steering) by its body's velocity, and reports its speed in km/h; the camera follows the car it was given.
using UnityEngine;

public class SCC_Drivetrain : MonoBehaviour
{
	const float Acceleration = 5f, BrakeDeceleration = 10f, RollingDeceleration = 1.5f, ReverseSpeed = 5f, SteerDegrees = 45f;

	public float maximumSpeed = 100f;

	Vector3 m_LastPosition;
	float m_Forward;

	public float speed { get; private set; }

	void Start() => m_LastPosition = transform.position;

	void FixedUpdate()
	{
		float dt = Time.deltaTime;
		if (dt <= 0f) return;
		Vector3 moved = transform.position - m_LastPosition;
		speed = moved.magnitude / dt * 3.6f;
		m_LastPosition = transform.position;
		// the wheels turn no faster than the car got on: a car held by a wall loses its speed
		float made = Vector3.Dot(moved, transform.forward) / dt;
		if (Mathf.Abs(made) < Mathf.Abs(m_Forward)) m_Forward = made;
		Rigidbody body = GetComponent<Rigidbody>();
		if (body == null || body.isKinematic) return;
		float throttle = 0f, brake = 0f, steer = 0f;
		if (Driven())
		{
			float vertical = Mathf.Clamp(Input.GetAxis("Vertical"), -1f, 1f);
			throttle = Mathf.Max(vertical, 0f);
			brake = Mathf.Max(-vertical, 0f);
			steer = Mathf.Clamp(Input.GetAxis("Horizontal"), -1f, 1f);
		}
		if (throttle == 0f && brake == 0f && m_Forward == 0f) return;
		if (throttle > 0f) m_Forward = Mathf.Min(m_Forward + Acceleration * throttle * dt, maximumSpeed / 3.6f);
		else if (brake > 0f) m_Forward = m_Forward > 0f ? Mathf.Max(m_Forward - BrakeDeceleration * brake * dt, 0f) : Mathf.Max(m_Forward - Acceleration * brake * dt, -ReverseSpeed);
		else m_Forward = Mathf.MoveTowards(m_Forward, 0f, RollingDeceleration * dt);
		transform.Rotate(0f, steer * SteerDegrees * dt * Mathf.Clamp(m_Forward / 5f, -1f, 1f), 0f);
		body.velocity = transform.forward * m_Forward + new Vector3(0f, body.velocity.y, 0f);
	}

	// the car that a player sits in: the one an active car camera follows
	bool Driven()
	{
		foreach (SCC_Camera camera in FindObjectsOfType<SCC_Camera>())
		{
			if (camera.isActiveAndEnabled && camera.Car == transform) return true;
		}
		return false;
	}
}

public class SCC_Camera : MonoBehaviour
{
	Transform m_Car;

	internal Transform Car => m_Car;

	public void AssignCar(Component car) => m_Car = car != null ? car.transform : null;

	void LateUpdate()
	{
		if (m_Car == null) return;
		transform.position = m_Car.position - m_Car.forward * 6f + Vector3.up * 2f;
		transform.LookAt(m_Car);
	}
}

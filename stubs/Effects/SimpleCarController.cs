// Stand-in for BoneCracker Simple Car Controller: the drivetrain reports its car's speed in km/h, the camera follows the car it was given.
using UnityEngine;

public class SCC_Drivetrain : MonoBehaviour
{
	Vector3 m_LastPosition;

	public float speed { get; private set; }

	void Start() => m_LastPosition = transform.position;

	void FixedUpdate()
	{
		if (Time.deltaTime > 0f) speed = Vector3.Distance(transform.position, m_LastPosition) / Time.deltaTime * 3.6f;
		m_LastPosition = transform.position;
	}
}

public class SCC_Camera : MonoBehaviour
{
	Transform m_Car;

	public void AssignCar(Component car) => m_Car = car != null ? car.transform : null;

	void LateUpdate()
	{
		if (m_Car == null) return;
		transform.position = m_Car.position - m_Car.forward * 6f + Vector3.up * 2f;
		transform.LookAt(m_Car);
	}
}

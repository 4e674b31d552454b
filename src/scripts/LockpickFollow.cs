using UnityEngine;
using Rewired;

public class LockpickFollow : MonoBehaviour
{
	Player rewiredPlayer;
	public bool allowRotation = true;
	public float rotY;
	// Start is called before the first frame update
	void Start()
	{
		rewiredPlayer = ReInput.players.GetPlayer(0);
	}

	// Update is called once per frame
	void Update()
	{
		if (allowRotation)
		{
			rotY -= rewiredPlayer.GetAxis("Mouse X") * Time.deltaTime * 140f;
		}
		if (rotY > 90)
		{
			rotY = 90;
		}
		if (rotY < -90)
		{
			rotY = -90;
		}
		transform.localRotation = Quaternion.Euler(0, rotY, 0);
	}
}

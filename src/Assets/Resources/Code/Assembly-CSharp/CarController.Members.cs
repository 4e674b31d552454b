/*
 * Holds a car's value, its occupant count and Fusion-networked state: driver nickname, engine,
 * speed, fuel starting at 100, damage, lock, ignition hack, alarm and whether NPCs saw it.
 */
using Fusion;

public partial class CarController : NetworkBehaviour
{
	public int carValue;

	public int playersInCar;

	private bool spawnedStolenSensor;

	[Networked]
	public string playerNickname { get; set; }

	[Networked]
	public bool engineOn { get; set; }

	[Networked]
	public float currentSpeed { get; set; }

	[Networked]
	public float fuelLeft { get; set; } = 100f;

	[Networked]
	public float carDamage { get; set; }

	[Networked]
	public bool isLocked { get; set; }

	[Networked]
	public bool requiresIgnitionHack { get; set; }

	[Networked]
	public bool hasAlarm { get; set; }

	[Networked]
	public bool wasSeenByNPCs { get; set; }
}

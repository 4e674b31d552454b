using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerWorldAndNpcTests : GameTest
{
	const int Second = 60;

	static WorldManager WM => WorldManager.Instance;
	static FPP_Player Player => WM.localPlayer;
	static PoliceManager Police => WM.policeManager;
	static NPC Tenant => Object.FindObjectsOfType<NPC>().First(n => !n.isPolice);

	/// <summary>The residence opened as a heist location: until the local player is spawned and the tenant loaded.</summary>
	static NPC EnterResidence()
	{
		SceneManager.LoadScene("Residence");
		Assert.True(Engine.RunUntil(() => WM != null && Player != null && Player.spawnedAndReady && Tenant.isReady, 10 * Second));
		return Tenant;
	}

	/// <summary>The player steps to a place, facing the given heading (degrees around the vertical).</summary>
	static void StandAt(Vector3 place, float heading)
	{
		Player.SetPlayerPosition(place, new Vector3(0f, heading, 0f));
		Engine.RunFrames(2);
	}

	[Fact]
	public void ATenantWhoSeesThePlayerInHisHomeTakesFrightRunsAwayAndCallsThePolice()
	{
		NPC dave = EnterResidence();
		Engine.RunFrames(Second);
		Assert.Equal(0f, dave.currentAnger);

		StandAt(GameScenes.TenantHome + new Vector3(0f, 0f, 6f), 180f);
		Assert.True(Engine.RunUntil(() => dave.runAway, 10 * Second));
		Assert.Equal(dave.maxAnger, dave.currentAnger);
		Assert.True(Engine.RunUntil(() => Police.currentChaseLevel > 0, 10 * Second));
		Assert.Equal(1, Police.currentChaseLevel);
		Assert.True(Vector3.Distance(dave.transform.position, GameScenes.TenantHome) > 2f);
	}

	[Fact]
	public void ACallToThePoliceRaisesTheWantedLevelAndSendsACarWhosePolicemanSearchesWhereThePlayerWasSeen()
	{
		EnterResidence();
		Vector3 seen = Player.transform.position;
		Police.RPC_UpdateLastPosition(seen);
		Police.PoliceCalled(1);
		Assert.Equal(1, Police.currentChaseLevel);

		Assert.True(Engine.RunUntil(() => Police.spawnedPolice.Count > 0, 5 * Second));
		PoliceCar car = Police.spawnedPolice[0];
		Assert.True(Vector3.Distance(car.transform.position, GameScenes.PoliceSpawn) < 1f);
		Assert.True(Engine.RunUntil(() => car.spawnedPoliceman != null, 5 * Second));
		Assert.True(Vector3.Distance(car.transform.position, seen) < Vector3.Distance(GameScenes.PoliceSpawn, seen) - 10f);
		NPC cop = car.spawnedPoliceman.GetComponent<NPC>();
		Assert.True(cop.isPolice);
		float away = Vector3.Distance(cop.transform.position, seen);
		Engine.RunFrames(2 * Second);
		Assert.True(cop.checkOut || cop.runAtPlayer);
		Assert.True(Vector3.Distance(cop.transform.position, seen) < away - 3f);
		Assert.Single(Police.spawnedPolice);
	}
}

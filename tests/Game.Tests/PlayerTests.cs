using System.Collections.Generic;
using System.Linq;
using Fusion;
using Rewired;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class PlayerTests : GameTest
{
	readonly ITestOutputHelper o;
	readonly List<string> log = new List<string>();
	public PlayerTests(ITestOutputHelper o)
	{
		this.o = o;
		Application.logMessageReceived += (m, st, t) => { if (t != LogType.Log) log.Add(t + ": " + m); };
	}
	void Dump() { foreach (var l in log.Distinct()) o.WriteLine(l); }

	static FPP_Player Hideout()
	{
		Load(0);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		Engine.RunFrames(5);
		return WorldManager.Instance.localPlayer;
	}

	static GameObject Thing(string name) => Object.FindObjectsOfType<Collider>().Select(c => c.gameObject).FirstOrDefault(g => g.name == name);

	/// <summary>The player stands in front of the thing and looks at its middle.</summary>
	static void LookAt(FPP_Player player, GameObject target, float distance = 1f)
	{
		Vector3 at = target.GetComponent<Collider>().bounds.center, flat = at - player.transform.position;
		flat.y = 0f;
		player.transform.position -= flat.normalized * distance - flat;
		player.transform.rotation = Quaternion.LookRotation(flat);
		Vector3 toTarget = at - player.cameraTransform.position;
		player.cameraTransform.localRotation = Quaternion.Euler(-(float)(System.Math.Atan2(toTarget.y, distance) * 180.0 / System.Math.PI), 0f, 0f);
		Engine.RunFrames(3);
	}

	static void Press(string action, int frames = 2)
	{
		ReInput.SetButton(action, true);
		Engine.RunFrames(frames);
		ReInput.SetButton(action, false);
		Engine.RunFrames(2);
	}

	static void PickUp(FPP_Player player, string name)
	{
		LookAt(player, Thing(name));
		Press("Interact");
		Engine.RunFrames(60);
	}

	static string Prompt(FPP_Player player) => string.Join(" / ", player.interactUI.spawnedPrompts.Select(p => p.GetComponent<InteractPrompt>().text.text));

	[Fact]
	public void Explore()
	{
		FPP_Player p = Hideout();
		LookAt(p, Thing("Golden Watch"));
		o.WriteLine(Prompt(p));
		Press("Interact");
		Engine.RunFrames(60);
		o.WriteLine($"watch {Thing("Golden Watch")} slot0 {p.inventory.itemSlots[0].assignedItem} loot {p.weaponManager.currentLootItem} eq {p.weaponManager.currentEquipped}");
		Press("Drop");
		Engine.RunFrames(30);
		var w = Object.FindObjectsOfType<Pickupable>().Where(x => x.assignedItem.itemName == "Golden Watch").ToList();
		o.WriteLine($"dropped {w.Count} {w.FirstOrDefault()?.transform.position} {w.FirstOrDefault()?.customProperty} slot0 {p.inventory.itemSlots[0].assignedItem}");
		PickUp(p, "Crowbar");
		o.WriteLine($"slot {p.inventory.currentItemIndex} {p.inventory.itemSlots[p.inventory.currentItemIndex].assignedItem} eq {p.weaponManager.currentEquipped} {p.weaponManager.currentWeapon.name}");
		LookAt(p, Thing("Wooden Crate"));
		var crate = Thing("Wooden Crate").GetComponent<Destroyable>();
		Press("Use");
		Engine.RunFrames(60);
		o.WriteLine($"crate {crate?.health} attacking {p.weaponManager.attacking} stam {p.currentStamina} dmg {p.inventory.itemSlots[p.inventory.currentItemIndex].ReturnCurrentDamage()}");
		o.WriteLine($"can {p.weaponManager.CheckIfCanAttack()} ci {p.canInteract} pick {p.weaponManager.pickingUp} hit {p.weaponManager.currentWeapon.FPP_Object.transform.Find("Hit").gameObject.activeSelf}");
		ReInput.SetButton("Use", true);
		for (int i = 0; i < 30; i++) { Engine.Frame(); o.WriteLine($"{i} att {p.weaponManager.attacking} a1 {p.weaponManager.handAnimator.GetBool("Attack1")} a2 {p.weaponManager.handAnimator.GetBool("Attack2")} hit {p.weaponManager.currentWeapon.FPP_Object.transform.Find("Hit").gameObject.activeSelf} crate {crate?.health} det {string.Join(",", p.weaponManager.attackSensor.Detections.Select(d => d.name))} len {p.weaponManager.attackSensor.Length} cam {p.cameraTransform.position} {p.cameraTransform.forward} as {p.weaponManager.attackSensor.transform.position}"); }
		ReInput.SetButton("Use", false);
		Engine.RunFrames(60);
		o.WriteLine($"crate {(crate == null ? "destroyed" : crate.health.ToString())} active {Thing("Wooden Crate")?.activeSelf}");
		Dump();
	}
}

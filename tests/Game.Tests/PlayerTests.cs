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
		Application.logMessageReceived += (m, st, t) => { if (t != LogType.Log) log.Add(t + ": " + m + (m.Contains("disabled") ? st : "")); };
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
		var sw = System.Diagnostics.Stopwatch.StartNew();
		FPP_Player p = Hideout();
		o.WriteLine("hideout " + sw.ElapsedMilliseconds + " frames " + Time.frameCount);
		var qm = WorldManager.Instance.quotaManager;
		PickUp(p, "Credit Card Skimmer");
		o.WriteLine($"slot {p.inventory.itemSlots[p.inventory.currentItemIndex].assignedItem} eq {p.weaponManager.currentEquipped} quota {qm.currentQuota}");
		LookAt(p, Thing("Credit Card"));
		o.WriteLine(Prompt(p));
		Press("Use");
		o.WriteLine($"card {Thing("Credit Card")} inserted {p.creditCardStealer.cardInserted}");
		sw.Restart();
		Engine.RunFrames(240);
		o.WriteLine("240 frames " + sw.ElapsedMilliseconds);
		o.WriteLine($"quota {qm.currentQuota} dmg {p.inventory.itemSlots[p.inventory.currentItemIndex].ReturnCurrentDamage()}");
		PickUp(p, "Silenced Pistol");
		Press("next item");
		o.WriteLine($"after next: idx {p.inventory.currentItemIndex} slots {string.Join(",", p.inventory.itemSlots.Select(x => x.assignedItem?.name))} eq {p.weaponManager.currentEquipped}"); Dump();
		o.WriteLine($"slot {p.inventory.currentItemIndex} {p.inventory.itemSlots[p.inventory.currentItemIndex].assignedItem} eq {p.weaponManager.currentEquipped} ammo {p.weaponManager.currentWeapon.ammoTypes[0].amountInInventory}");
		var crate = Thing("Wooden Crate").GetComponent<Destroyable>();
		LookAt(p, crate.gameObject, 3f);
		Press("Use"); Engine.RunFrames(30);
		o.WriteLine($"crate {crate.health}");
		PickUp(p, "Pistol Ammo");
		o.WriteLine($"slot {p.inventory.currentItemIndex} {p.inventory.itemSlots[p.inventory.currentItemIndex].assignedItem} eq {p.weaponManager.currentEquipped} ammo {p.weaponManager.currentWeapon.ammoTypes[0].amountInInventory}");
		LookAt(p, crate.gameObject, 3f);
		var wm = p.weaponManager; var cw = wm.currentWeapon;
		o.WriteLine($"can {wm.CheckIfCanAttack()} ca {cw.canAttack} rm {p.radialMenuManager.anyMenuActive} ci {p.canInteract} pause {p.characterController.pause} att {wm.attacking} rel {wm.reloading} pick {wm.pickingUp} ammo {cw.ammoTypes[cw.currentAmmoIndex].amountInInventory} running {p.running} air {p.inAir} bawr {cw.blockAttackWhileRunning} oneClick {cw.oneClick}");
		Press("Use"); Engine.RunFrames(30);
		o.WriteLine($"crate {crate.health} ammo {p.weaponManager.currentWeapon.ammoTypes[0].amountInInventory} dmg {p.inventory.itemSlots[p.inventory.currentItemIndex].ReturnCurrentDamage()}");
		LookAt(p, Thing("Music Box"));
		o.WriteLine(Prompt(p));
		ReInput.SetButton("Interact", true);
		Engine.RunFrames(30);
		o.WriteLine($"fill {p.interactUI.interactCrosshairImg.fillAmount} playing {Thing("Music Box").GetComponent<AudioSource>().isPlaying}");
		var mb = Thing("Music Box");
		mb.GetComponent<InteractTrigger>().triggerEvent.AddListener(() => o.WriteLine("INVOKED at " + Time.frameCount + " src " + mb.GetComponent<AudioSource>().isActiveAndEnabled + " " + mb.activeInHierarchy + " " + mb.GetComponent<AudioSource>().enabled));
		for (int i = 0; i < 40; i++) { Engine.Frame(); o.WriteLine($"{i} fill {p.interactUI.interactCrosshairImg.fillAmount} filled {p.interactUI.interactCrosshairFilled} det {p.currentDetected?.name} playing {mb.GetComponent<AudioSource>().isPlaying}"); }
		ReInput.SetButton("Interact", false);
		o.WriteLine($"fill {p.interactUI.interactCrosshairImg.fillAmount} playing {Thing("Music Box").GetComponent<AudioSource>().isPlaying}");
		Vector3 start = p.transform.position;
		Press("UnstuckPlayer");
		Engine.RunFrames(6 * 60);
		o.WriteLine($"from {start} to {p.transform.position} msg {p.queuedMessageList.Count}");
		Dump();
	}
}

using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;

public class HideoutAndProgressTests : GameTest
{
	static WorldManager WM => WorldManager.Instance;
	static FPP_Player Player => WorldManager.Instance.localPlayer;

	static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

	/// <summary>The hideout scene opened as a load brings it up, until the player is spawned.</summary>
	static void OpenHideout()
	{
		Load(System.Array.IndexOf(GameScenes.Build, "PlayerHideout"));
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
	}

	/// <summary>In the hideout with the player spawned; the intro camera of the first visit is skipped with Esc.</summary>
	static void ReachHideout()
	{
		OpenHideout();
		HideoutIntro intro = Find<HideoutIntro>();
		Engine.RunUntil(() => !intro.enabled || intro.introCamera.gameObject.activeSelf, 60);
		Input.SetKey(KeyCode.Escape, true);
		Engine.RunUntil(() => !intro.enabled, 10);
		Input.SetKey(KeyCode.Escape, false);
		Engine.RunFrames(20);
	}

	/// <summary>The player walks up to the object and looks at it, until the interaction hub has it as the detected object.</summary>
	static void LookAt(Component target)
	{
		Player.SetPlayerPosition(target.transform.position - new Vector3(0f, 1.6f, 1.2f), Vector3.zero);
		Assert.True(Engine.RunUntil(() => Player.currentDetected == target.gameObject, 30));
	}

	static void Press(string action, int frames = 1) => PressAction(action, frames, 2);

	static bool Said(string text) => Player.messageTxt.text.Contains(text) || Player.queuedMessageList.Exists(m => m.message.Contains(text));

	static Pickupable SpawnItem(Item item, Vector3 at) => WM.Runner.Spawn(item.itemDropPrefab, at, Quaternion.identity).GetComponent<Pickupable>();

	[Fact]
	public void TheFirstVisitPlaysTheIntroCameraUntilEscapeThenThePlayerStandsAtTheSpawn()
	{
		OpenHideout();
		HideoutIntro intro = Find<HideoutIntro>();
		Assert.True(Engine.RunUntil(() => intro.introCamera.gameObject.activeSelf, 60));
		Assert.True(intro.introPlayer.activeSelf);
		Assert.Equal(-10f, Player.transform.position.y);
		Assert.True(ES3.KeyExists("HideoutIntroComplete", new ES3Settings(ES3.Location.Cache)));
		Engine.RunFrames(30);
		Assert.True(intro.introCamera.isPlaying);
		Assert.Same(intro.introCamera.gameObject, Camera.main.gameObject);

		Input.SetKey(KeyCode.Escape, true);
		Engine.RunFrames(5);
		Assert.False(intro.introCamera.gameObject.activeSelf);
		Assert.False(intro.introPlayer.activeSelf);
		Assert.Equal(WM.spawnPoints[0].playerSpawns[0].position.x, Player.transform.position.x);
		Assert.True(Player.transform.position.y > -1f);
		Assert.False(Player.characterController.pause);
	}

	[Fact]
	public void BuyingTheExpansionPays15000AndSwapsInTheBiggerHideoutForGood()
	{
		ReachHideout();
		HideoutExpansion expansion = Find<HideoutExpansion>();
		GameObject door = expansion.expandedHideout.transform.GetChild(0).gameObject;
		WM.RPC_AddMoney(16000 - WM.sharedMoney);
		Engine.Frame();
		LookAt(expansion.expandTrigger.transform);
		Press("Interact");

		Assert.Equal(1000, WM.sharedMoney);
		Assert.False(expansion.standardHideout.activeSelf);
		Assert.True(expansion.expandedHideout.activeSelf);
		Assert.True(door.activeSelf);
		Assert.True(ES3.Load("HideoutExpansion", false, new ES3Settings(ES3.Location.Cache)));
	}

	[Fact]
	public void TheTerminalExchangesCreditsRefundsLostToolsAndBringsBackItems()
	{
		ReachHideout();
		Item crowbar = GameScenes.HideoutItem("crowbar", 400);
		WM.lostTools.Add(crowbar.itemDropPrefab.GetComponent<ES3Internal.ES3Prefab>().prefabId.ToString());
		Pickupable vase = SpawnItem(GameScenes.HideoutItem("vase", 300), new Vector3(-15f, 0.5f, -15f));
		WM.RPC_AddMoney(1000 - WM.sharedMoney);
		Engine.Frame();
		LookAt(Find<Terminal>());
		Press("Interact");
		TerminalMinigame terminal = Find<TerminalMinigame>();
		Assert.NotNull(terminal);
		Assert.True(Player.minigameActive);
		Assert.Contains("crowbar (₡400)", terminal.lostToolsTxt.text);
		Assert.StartsWith("item slots: 0\nhealth: 0", terminal.furnitureUpgradesTxt.text);

		terminal.ExchangeCredits(0);
		Engine.RunFrames(10);
		Assert.Equal(500, WM.sharedMoney);
		Assert.Equal(200, WM.quotaManager.currentQuota);

		terminal.RefundLostTools();
		Engine.Frame();
		Assert.Equal(600, WM.sharedMoney);
		Assert.Empty(WM.lostTools);

		terminal.GetHideoutItems();
		terminal.hideoutItems.Find(b => b.item == vase).Click();
		Assert.Equal("vase", terminal.selectedItemTxt.text);
		terminal.RetrieveItem();
		Assert.Equal(GameObject.FindGameObjectWithTag("RewardSpawn").transform.position, vase.transform.position);

		Press("Escape");
		Assert.Null(Find<TerminalMinigame>());
		Assert.False(Player.minigameActive);
	}

	[Fact]
	public void TheRepairBenchRepairsTheDamagedLootOnItForAQuarterOfItsValueByDamage()
	{
		ReachHideout();
		RepairBench bench = Find<RepairBench>();
		Pickupable vase = SpawnItem(GameScenes.HideoutItem("golden vase", 1000), bench.transform.position + Vector3.up);
		vase.currentDamage = 40f;
		bench.sensor.OnTriggerEnter(vase.GetComponent<Collider>());
		WM.RPC_AddMoney(500 - WM.sharedMoney);
		Engine.Frame();
		LookAt(bench);
		Press("Interact");
		ClickMinigame click = Find<ClickMinigame>();
		Assert.NotNull(click);

		click.clickArea.triggerSensor.OnTriggerEnter(click.arrowRotate.GetComponentInChildren<Collider>());
		for (int i = 0; i < 3; i++) Press("Minigame click");
		Assert.Equal(0f, vase.currentDamage);
		Assert.Equal(400, WM.sharedMoney);
		Engine.RunFrames(60);
		Assert.Null(Find<ClickMinigame>());
	}

	[Fact]
	public void SeedsPlantedOnTheWeedRackGrowOvernightAndAreHarvestedAsAPackage()
	{
		ReachHideout();
		Player.skillManager.skills.Find(s => s.skillID == "weedKeeperSkill").isLearned = true;
		WeedRack rack = Find<WeedRack>();
		Player.inventory.AddItem(rack.requiredWeedSeeds);
		Player.inventory.ActivateCurrentSlot();
		LookAt(rack);
		Press("Interact");
		Assert.True(rack.seedsPlanted);
		Assert.True(rack.plantedObj.activeSelf);
		Assert.False(Player.inventory.CheckIfHasInAnySlot(rack.requiredWeedSeeds));

		WM.AdvanceTime();
		WM.RPC_TriggerLoad("PlayerHideout");
		Assert.True(Engine.RunUntil(() => Find<WeedRack>() != rack && GameScenes.Reached(), Program.MaxFrames));
		rack = Find<WeedRack>();
		Assert.True(Engine.RunUntil(() => rack.grownObj.activeSelf, 120));
		Assert.True(rack.readyToBeHarvested);
		Assert.False(rack.plantedObj.activeSelf);
		LookAt(rack);
		Press("Interact");
		WeedMinigame weed = Find<WeedMinigame>();
		ReInput.SetButton("Minigame click", true);
		Engine.RunUntil(() => weed.weedImage.rectTransform.sizeDelta.y >= 98f, 120);
		ReInput.SetButton("Minigame click", false);
		Engine.RunFrames(2);
		Assert.True(Player.inventory.CheckIfHasInAnySlot(rack.harvestedPackage));
		Assert.False(rack.readyToBeHarvested);
	}

	[Fact]
	public void TheRadioFirstAidAndCandyBowlServeThePlayer()
	{
		ReachHideout();
		Radio radio = Find<Radio>();
		LookAt(radio);
		Press("Interact");
		Assert.True(radio.radioActive);
		Assert.True(radio.radioSource.isPlaying);

		Player.damage = 40f;
		int money = WM.sharedMoney;
		LookAt(Find<ReusableFirstAid>());
		Press("Interact");
		Assert.Equal(0f, Player.damage);
		Assert.Equal(money - 10, WM.sharedMoney);

		Player.damage = 40f;
		CandyBowl bowl = Find<CandyBowl>();
		LookAt(bowl);
		Press("Interact");
		Assert.Equal(15f, Player.damage);
		Assert.Equal(10, Player.skillManager.currentExperience);
		Engine.RunFrames(20);
		Press("Interact");
		Assert.Equal(15f, Player.damage);
		Assert.True(Said("candy bowl used today"));
	}

	[Fact]
	public void TheMoneyPrinterPaysAQuarterOfTheQuotaWhenTheTierChanges()
	{
		OpenHideout();
		Engine.RunFrames(70);
		int money = WM.sharedMoney;
		WM.quotaManager.currentTier++;
		WM.quotaManager.requiredQuotaSecured = 1500;
		Engine.RunFrames(5);
		Assert.Equal(money + 250, WM.sharedMoney);
		Engine.RunFrames(5);
		Assert.Equal(money + 250, WM.sharedMoney);
	}

	[Fact]
	public void FurnitureRefusesWhenCreditsItemsOrSkillsAreMissing()
	{
		ReachHideout();
		WM.RPC_AddMoney(14999 - WM.sharedMoney);
		Engine.Frame();
		HideoutExpansion expansion = Find<HideoutExpansion>();
		LookAt(expansion.expandTrigger.transform);
		Press("Interact");
		Assert.Equal(14999, WM.sharedMoney);
		Assert.False(expansion.expandedHideout.activeSelf);
		Assert.True(Said("not enough credits"));

		RepairBench bench = Find<RepairBench>();
		LookAt(bench);
		Press("Interact");
		Assert.Null(Find<ClickMinigame>());
		Assert.True(Said("no damaged items detected"));
		Pickupable vase = SpawnItem(GameScenes.HideoutItem("golden vase", 1000), bench.transform.position + Vector3.up);
		vase.currentDamage = 100f;
		bench.sensor.OnTriggerEnter(vase.GetComponent<Collider>());
		WM.RPC_AddMoney(249 - WM.sharedMoney);
		Engine.RunFrames(30);
		Player.queuedMessageList.Clear();
		Press("Interact");
		Assert.Null(Find<ClickMinigame>());
		Assert.True(Said("not enough credits"));

		WeedRack rack = Find<WeedRack>();
		Player.inventory.AddItem(rack.requiredWeedSeeds);
		Player.inventory.ActivateCurrentSlot();
		LookAt(rack);
		Press("Interact");
		Assert.False(rack.seedsPlanted);
		Assert.True(Player.inventory.CheckIfHasInAnySlot(rack.requiredWeedSeeds));

		HackermansTable table = Find<HackermansTable>();
		LookAt(table);
		Engine.RunFrames(60);
		Assert.True(table.detectedLockedElectronic);
		Assert.True(table.detectedImage.alpha > 0.9f);
		Player.queuedMessageList.Clear();
		Press("Interact");
		Assert.Null(Find<SymbolMinigame>());
		Assert.True(Said("required skill") && Said(">hackerSkill<"));
	}

	static Item SkillBook(string skillID)
	{
		Item book = GameScenes.HideoutItem(skillID + " book", 100);
		book.isSkillBook = true;
		book.skillLearnID = skillID;
		return book;
	}

	[Fact]
	public void XPLevelsThePlayerUpAndTheSkillPointLearnsTheSkillOfABook()
	{
		ReachHideout();
		PlayerSkills skills = Player.skillManager;
		Item book = SkillBook("hackerSkill");
		Player.inventory.AddItem(book);
		Player.inventory.ActivateCurrentSlot();
		WM.RPC_AddXP(30);
		Engine.Frame();
		Assert.Equal(2, skills.currentLevel);
		Assert.Equal(1, skills.skillPoints);
		Assert.Equal(5, skills.currentExperience);
		Assert.Equal(75, skills.nextLevelExperience);
		Assert.True(Said("leveled up"));

		Press("Use");
		Assert.True(skills.CheckIfSkillLearned("hackerSkill"));
		Assert.Equal(0, skills.skillPoints);
		Assert.False(Player.inventory.CheckIfHasInAnySlot(book));
		Assert.True(Said("new skill learned: hackerSkill"));

		WM.RPC_TriggerLoad("PlayerHideout");
		Assert.True(Engine.RunUntil(() => Player != null && Player.skillManager != skills && GameScenes.Reached(), Program.MaxFrames));
		Assert.True(Player.skillManager.CheckIfSkillLearned("hackerSkill"));
		Assert.Equal(2, Player.skillManager.currentLevel);
		Assert.Equal(5, Player.skillManager.currentExperience);
	}

	[Fact]
	public void ABookTeachesNothingWithoutAPointTheRequiredSkillOrWhenAlreadyKnown()
	{
		ReachHideout();
		PlayerSkills skills = Player.skillManager;
		Item master = SkillBook("masterLockpickSkill");
		Player.inventory.AddItem(master);
		Player.inventory.ActivateCurrentSlot();
		Press("Use");
		Assert.True(Said("you have no skill points"));

		skills.skillPoints = 2;
		Press("Use");
		Assert.False(skills.CheckIfSkillLearned("masterLockpickSkill"));
		Assert.True(Said("required skill: advancedLockpickSkill"));
		Assert.Equal(2, skills.skillPoints);

		skills.skills.Find(s => s.skillID == "masterLockpickSkill").isLearned = true;
		Press("Use");
		Assert.True(Said("skill already learned"));
		Assert.Equal(2, skills.skillPoints);
		Assert.True(Player.inventory.CheckIfHasInAnySlot(master));
	}

	[Fact]
	public void HoldingTheAbilityMenuOpensTheRadialMenuWherePickingAnUnlockedAbilityUsesItUp()
	{
		ReachHideout();
		AbilitiesManager abilities = Player.abilitiesManager;
		abilities.UnlockAbility("markLoot");
		Pickupable necklace = SpawnItem(GameScenes.HideoutItem("diamond necklace", 800), new Vector3(5f, 0.5f, 5f));
		necklace.assignedItem.isLoot = true;
		Pickupable spoon = SpawnItem(GameScenes.HideoutItem("spoon", 20), new Vector3(6f, 0.5f, 5f));
		spoon.assignedItem.isLoot = true;
		RadialMenuManager radial = Player.radialMenuManager;
		UltimateRadialMenu menu = radial.radialMenus[0];
		AbilitiesSelector selector = menu.GetComponent<AbilitiesSelector>();
		Engine.Frame();

		ReInput.SetButton("abilityMenu", true);
		Engine.RunFrames(2);
		Assert.True(menu.IsEnabled);
		Assert.True(radial.anyMenuActive);
		Assert.False(Player.CheckIfCanInteract());
		Assert.True(menu.UltimateRadialButtonList[0].buttonDisabled);
		Assert.False(menu.UltimateRadialButtonList[1].buttonDisabled);
		menu.CurrentButtonIndex = 0;
		Engine.Frame();
		Assert.Equal("abilities locked desc", selector.descTxt.text);
		menu.CurrentButtonIndex = 1;
		Engine.Frame();
		Assert.Equal("markLoot desc", selector.descTxt.text);

		abilities.ActivateAbility(selector.buttons[menu.CurrentButtonIndex].assignedAbility.abilityID);
		radial.Clicked();
		ReInput.SetButton("abilityMenu", false);
		Engine.RunFrames(2);
		Assert.False(menu.IsEnabled);
		Assert.False(radial.anyMenuActive);
		Assert.True(abilities.GetAbility("markLoot").usedUp);
		Assert.True(necklace.alwaysSpawnMarker);
		Assert.Equal(Color.green, necklace.markerColor);
		Assert.False(spoon.alwaysSpawnMarker);
		Assert.True(Said("ability activated: markLoot name"));

		Engine.RunFrames(20);
		ReInput.SetButton("abilityMenu", true);
		Engine.RunFrames(2);
		Assert.True(menu.UltimateRadialButtonList[1].buttonDisabled);
	}

	static ES3Settings WorldRewards => new ES3Settings(BackupManager.WORLD_REWARDS_FILE_NAME);

	/// <summary>The main menu first (it brings up Steam, which the victory screen's leaderboard goes through), then the hideout.</summary>
	static void ReachHideoutFromTheMenu()
	{
		Load(1);
		Engine.Frame();
		ReachHideout();
	}

	static void RunUntilReloaded(WorldManager before) => Assert.True(Engine.RunUntil(() => WM != before && GameScenes.Reached(), Program.MaxFrames));

	[Fact]
	public void PayingTheDebtShowsTheVictoryScreenWhereAChosenWorldRewardIsKeptAndContinueStartsANewRun()
	{
		ReachHideoutFromTheMenu();
		WM.gainedWorldXP = 40f;
		WM.RPC_AddMoney(2000 - WM.sharedMoney);
		VictoryManager victory = WM.victoryManager;
		Engine.Frame();
		victory.RPC_ActivateVictory();
		Assert.True(victory.canvasObject.activeSelf);
		Assert.True(victory.victoryBG.activeSelf);
		Assert.False(victory.deadBG.activeSelf);
		Assert.Equal("victory", victory.titleTxts[0].text);
		Assert.Same(victory.victoryMusic, victory.musicSource.clip);
		Assert.True(Player.characterController.pause);
		Assert.Equal(1, ES3.Load("Victories Standard mode", 0, WorldRewards));

		Assert.True(Engine.RunUntil(() => victory.spawnedUIs.Count > 0, 600));
		Assert.Equal(2, WM.worldLevel);
		Assert.Equal(3, victory.spawnedUIs.Count);
		Assert.DoesNotContain(victory.spawnedUIs, ui => ui.assignedReward.rewardPref == "fasterDroneReward");
		victory.spawnedUIs.Find(ui => ui.assignedReward.rewardPref == "keepCreditsReward").SelectReward();
		Assert.Empty(victory.spawnedUIs);
		Assert.True(victory.CheckIfRewardUnlocked("keepCreditsReward"));
		Assert.True(ES3.Load("keepCreditsReward", false, WorldRewards));

		Assert.True(Engine.RunUntil(() => victory.globalScoreTexts[0].text.Contains("rewards unlocked"), 600));
		Assert.True(victory.continueButton.activeSelf);
		Assert.Equal(80f, WM.currentWorldXP);
		Assert.Contains("global rank: #1", victory.globalScoreTexts[0].text);
		Assert.Contains("rewards unlocked: 1/4", victory.globalScoreTexts[0].text);

		WorldManager before = WM;
		victory.Continue();
		RunUntilReloaded(before);
		Assert.False(WM.victoryManager.canvasObject.activeSelf);
		Assert.Equal(2, WM.worldLevel);
		Assert.Equal(80f, WM.currentWorldXP);
		Assert.True(WM.victoryManager.CheckIfRewardUnlocked("keepCreditsReward"));
		Assert.Equal(2000, WM.sharedMoney);
		Assert.Equal(1, WM.currentDay);
	}

	[Fact]
	public void AFailedQuotaEndsInGameOverAndTheNewRunKeepsThreeQuartersOfTheCreditsAndTheRefundChest()
	{
		ReachHideoutFromTheMenu();
		WM.gainedWorldXP = 20f;
		WM.RPC_AddMoney(2000 - WM.sharedMoney);
		RefundChest chest = Find<RefundChest>();
		Pickupable crowbar = SpawnItem(GameScenes.HideoutItem("crowbar", 400), chest.transform.position);
		chest.sensor.OnTriggerEnter(crowbar.GetComponent<Collider>());
		Engine.Frame();
		VictoryManager victory = WM.victoryManager;
		WM.QuotaFailed();
		Assert.Same(victory.gameOverMusic, victory.musicSource.clip);
		WM.GameOver();
		Assert.True(victory.canvasObject.activeSelf);
		Assert.True(victory.deadBG.activeSelf);
		Assert.False(victory.victoryBG.activeSelf);
		Assert.Equal("game over", victory.titleTxts[0].text);
		Assert.False(ES3.KeyExists("Victories Standard mode", WorldRewards));

		Assert.True(Engine.RunUntil(() => victory.continueButton.activeSelf, 600));
		Assert.Equal(20f, WM.currentWorldXP);
		Assert.Empty(victory.spawnedUIs);
		WorldManager before = WM;
		victory.Continue();
		RunUntilReloaded(before);
		Assert.Equal((2000 + 300) * 3 / 4, WM.sharedMoney);
		Assert.Equal(1, WM.currentDay);
	}

	[Fact]
	public void TheTutorialFromTheMenuGuidesStepByStepThenSavesItsCompletionAndReturnsToTheMenu()
	{
		Load(1);
		GameObject page = Find<MainMenu>().pages.Find(p => p.name == "TRY TUTORIAL");
		Assert.True(Engine.RunUntil(() => page.activeSelf, 600));
		page.transform.Find("Play tutorial").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		Assert.True(ES3.FileExists("TutorialSaveBeta.es3"));
		TutorialJobs tutorial = WM.tutorialJobs;
		TutorialJobsUI tasks = Find<TutorialJobsUI>();
		GameObject arrow = Find<TutorialObject>().objects[0];
		Engine.RunFrames(70);
		Assert.True(tutorial.tutorialActive);
		Assert.Equal(0, tutorial.currentActiveJob);
		Assert.False(Find<HideoutIntro>().introCamera.gameObject.activeSelf);
		Assert.True(tutorial.pinboard.blockUsage);
		Assert.True(tutorial.storeButton.lockedObj.activeSelf);
		Assert.False(tutorial.storeButton.button.interactable);
		Assert.Equal("tutorial welcome", Player.subtitles.subtitlesTxt.text);
		Assert.Equal("learn the hacker skill", tasks.spawnedTasks[0].mainTxt.text);
		Assert.False(arrow.activeSelf);
		Assert.Equal(1, Player.skillManager.skillPoints);

		Pickupable book = System.Array.Find(Object.FindObjectsOfType<Pickupable>(), p => p.assignedItem.skillLearnID == "hackerSkill");
		LookAt(book);
		Press("Interact");
		Assert.True(Player.inventory.CheckIfHasInAnySlot(book.assignedItem));
		Assert.True(Engine.RunUntil(Player.CheckIfCanInteract, 60));
		Press("Use");
		Assert.True(Engine.RunUntil(() => tutorial.currentActiveJob == 1, 60));
		Engine.RunFrames(70);
		Assert.False(tutorial.pinboard.blockUsage);
		Assert.True(tutorial.storeButton.lockedObj.activeSelf);
		Assert.False(tutorial.jobsButton.lockedObj.activeSelf);
		Assert.Equal("walk to the truck", tasks.spawnedTasks[0].mainTxt.text);
		Assert.True(arrow.activeSelf);

		TutorialTrigger zone = Find<TutorialTrigger>();
		Assert.True(Engine.RunUntil(() => !Player.messageShow && Player.queuedMessageList.Count == 0, 600));
		Player.SetPlayerPosition(zone.transform.position, Vector3.zero);
		Assert.True(Engine.RunUntil(() => Said("this is your truck"), 30));
		Assert.True(Engine.RunUntil(() => tutorial.currentActiveJob == 2, 60));
		Engine.RunFrames(40);
		Assert.True(ES3.Load("TutorialCompleted", false, WorldRewards));
		Steamworks.SteamUserStats.GetAchievement("COMPLETE_TUTORIAL", out bool achieved);
		Assert.True(achieved);
		Assert.True(Engine.RunUntil(() => ActiveScene == "MainMenu", 60 * 25));
	}

	[Fact]
	public void TheTutorialsPageListsTutorialsByCategoryWithTheBoundKeysAndMinigamesShowTheirHint()
	{
		I2.Loc.LocalizationManager.AddTranslations("English", new Dictionary<string, string>
		{
			["items desc"] = "Press {key1} to pick up, {key2} to drop",
			["terminal hint"] = "Leave with {key1}",
		});
		ReachHideout();
		TutorialsPageUI page = Player.GetComponentInChildren<TutorialsPageUI>(true);
		page.gameObject.SetActive(true);
		Engine.Frame();
		Assert.Equal(3, page.tutorialButtons.Count);
		Assert.Equal(new[] { "items", "moving", "lockpicking" }, page.tutorialButtons.ConvertAll(b => b.tutorialNameTxt.text));
		Assert.Equal("items", page.tutorialNameTxt.text);
		Assert.Equal("Press E to pick up, G to drop", page.tutorialDescTxts[0].text);
		Assert.True(page.tutorialWithImgObj.activeSelf);

		page.tutorialButtons[2].Click();
		Assert.Equal("lockpicking", page.tutorialNameTxt.text);
		Assert.Equal("lockpicking desc", page.tutorialDescTxts[0].text);
		Assert.False(page.tutorialWithImgObj.activeSelf);
		Assert.True(page.tutorialNoImgObj.activeSelf);

		LookAt(Find<Terminal>());
		Press("Interact");
		MinigameTutorialUI hint = Find<TerminalMinigame>().GetComponentInChildren<MinigameTutorialUI>();
		Assert.Equal("Leave with Esc", hint.minigameDescTxt.text);
		Assert.Equal(1f, hint.GetComponent<CanvasGroup>().alpha);
	}
}

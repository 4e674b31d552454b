// Group G/I/M content of the hideout: the intro camera, the expansion, the furniture that the player uses with their minigames,
// the items they take, the player's skills and special abilities, and the tutorial's run of jobs.
using System.Collections.Generic;
using Fusion;
using Micosmo.SensorToolkit;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>An item asset of this build of the scenes, made once by name (the items of the player's prefab are among them), with its value
	/// and the model that the hands hold.</summary>
	public static Item HideoutItem(string name, int value)
	{
		if (s_Items.TryGetValue(name, out Item item)) return item;
		item = ItemAsset(name);
		item.value = value;
		HeldModel(item);
		return item;
	}

	/// <summary>The model that the hands hold while carrying the item, where the game loads it by the item's name.</summary>
	static void HeldModel(Item item)
	{
		item.itemHoldingPrefab = Engine.CreatePrefab(item.itemName + " Held");
		item.itemHoldingPrefab.AddComponent<CarriedLoot>();
		Engine.Resources["LootHandPrefabs/" + item.itemHoldingPrefab.name] = item.itemHoldingPrefab;
	}

	static void BuildHideoutExtras(WorldManager wm)
	{
		wm.fakeHour = true;
		wm.hourToDisplay = 18;
		GameObject rewardSpawn = Child("RewardSpawn", null);
		rewardSpawn.tag = "RewardSpawn";
		rewardSpawn.transform.position = new Vector3(3f, 1f, 3f);

		HideoutIntro intro = Add<HideoutIntro>("HideoutIntro");
		intro.lobbyCamera = wm.lobbyCamera;
		intro.introCamera = Child("IntroCamera", intro.gameObject, false).AddComponent<Animation>();
		intro.introCamera.tag = "MainCamera";
		intro.introCamera.gameObject.AddComponent<Camera>();
		intro.introCamera.clip = new AnimationClip { name = "HideoutIntro", length = 10f };
		intro.introPlayer = Child("IntroPlayer", intro.gameObject, false);

		HideoutExpansion expansion = Add<HideoutExpansion>("HideoutExpansion");
		expansion.gameObject.AddComponent<NetworkObject>();
		expansion.standardHideout = Child("StandardHideout", expansion.gameObject);
		expansion.expandedHideout = Child("ExpandedHideout", expansion.gameObject, false);
		Child("ExtraRoomDoor", expansion.expandedHideout).AddComponent<NetworkObject>().gameObject.SetActive(false);
		expansion.expandTrigger = Child("ExpandTrigger", expansion.standardHideout);
		expansion.expandTrigger.transform.position = new Vector3(14f, 1.5f, 12f);
		expansion.expandTrigger.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
		InteractTrigger buy = expansion.expandTrigger.AddComponent<InteractTrigger>();
		buy.promptDisplay = "expand hideout";
		buy.triggerEvent.AddListener(expansion.PurchaseExpansion);
		Blanked(expansion);

		Furniture<Terminal>("Terminal", 0);

		RepairBench bench = Furniture<RepairBench>("RepairBench", 1);
		bench.sensor = Add<TriggerSensor>("BenchTop", bench.gameObject);
		Trigger(bench.sensor.gameObject, new Vector3(0.8f, 0.4f, 0.8f), new Vector3(0f, 0.6f, 0f));

		WeedRack rack = Blanked(Furniture<WeedRack>("WeedRack", 2));
		rack.requiredWeedSeeds = HideoutItem("weed seeds", 50);
		rack.harvestedPackage = HideoutItem("weed package", 400);
		rack.harvestedPackage.isLoot = true;

		Radio radio = Furniture<Radio>("Radio", 3);
		radio.radioSource = radio.gameObject.AddComponent<AudioSource>();
		radio.musicClips = ListOf(new AudioClip { name = "Song", length = 120f });
		radio.clickClip = new AudioClip { name = "Click" };

		BuildVictoryScreen(wm.victoryManager);
		wm.gameModes.quotaFailSequences.AddRange(Voices("quota failed"));
		BuildTutorial(wm);

		Furniture<ReusableFirstAid>("FirstAid", 4);
		Furniture<CandyBowl>("CandyBowl", 5);
		Furniture<MoneyPrinter>("MoneyPrinter", 6);
		RefundChest chest = Furniture<RefundChest>("RefundChest", 7);
		chest.sensor = Add<TriggerSensor>("Inside", chest.gameObject);
		Trigger(chest.sensor.gameObject, new Vector3(0.8f, 0.6f, 0.8f), new Vector3(0f, 0.5f, 0f));
	}

	/// <summary>A skill book: "Use" with it in hand learns its skill.</summary>
	static Item SkillBook(string skillID, int value)
	{
		Item book = HideoutItem(skillID + " book", value);
		book.isSkillBook = true;
		book.skillLearnID = skillID;
		return book;
	}

	/// <summary>What the computer store sells for the hideout and the runs: the weed rack's seeds, skill books, zip ties (the player's)
	/// and the police jammer (placed at a location, it disrupts the police's network).</summary>
	static void BuildStoreGoods(Computer pc, ComputerStore store)
	{
		Item jammer = HideoutItem("Police jammer", 300);
		jammer.itemDropPrefab.AddComponent<PoliceJammer>();
		Item zipTies = HideoutItem("Zip Ties", 0);
		zipTies.value = 40;
		foreach (Item item in new[] { HideoutItem("weed seeds", 50), SkillBook("weedKeeperSkill", 150), SkillBook("interrogatorSkill", 200), SkillBook("masterLockpickSkill", 250), jammer, zipTies }) StoreButton(pc, store, item, 3);
	}

	/// <summary>The victory / game over screen's parts: the world rewards to choose from (the drop-off box that the Suburb offers among them), the reward card (a button), the stats texts and the continue button.</summary>
	static void BuildVictoryScreen(VictoryManager victory)
	{
		victory.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "Click" };
		victory.refreshLayout = victory.canvasObject.AddComponent<RefreshLayoutUI>();
		foreach (string pref in new[] { "keepCreditsReward", "extraSlotReward", "cheaperToolsReward", "fasterDroneReward", "dropOffBoxReward" })
		{
			VictoryReward reward = Add<VictoryReward>(pref, victory.gameObject);
			reward.rewardPref = pref;
			reward.rewardDesc = pref + " desc";
			victory.rewards.Add(reward);
		}
		victory.rewards[3].requiredRewardToUnlock = "keepCreditsReward";
		victory.rewards[4].requiredRewardToUnlock = "extraSlotReward"; // the locations' drop-off box, offered once the extra slot is won
		victory.victoryRewardUI = Blanked(Add<VictoryRewardUI>("RewardCard", victory.rewardsObj));
		victory.victoryRewardUI.victoryManager = victory;
		victory.victoryRewardUI.gameObject.AddComponent<Animation>();
		victory.victoryRewardUI.gameObject.AddComponent<Button>().onClick.AddListener(victory.victoryRewardUI.SelectReward);
		victory.victoryRewardUI.gameObject.SetActive(false);
		TextMeshProUGUI stats = Add<TextMeshProUGUI>("GlobalScore", victory.canvasObject);
		stats.gameObject.AddComponent<CanvasGroup>();
		stats.gameObject.AddComponent<FadeCanvasGroup>();
		victory.globalScoreTexts.Add(stats);
		victory.titleTxts.Add(Add<TextMeshProUGUI>("Title", victory.canvasObject));
		victory.headerBGs.Add(Add<Image>("Header", victory.canvasObject));
		victory.continueButton.AddComponent<Button>().onClick.AddListener(victory.Continue);
		foreach (GameObject hidden in new[] { victory.continueButton, victory.selectRewardObj, victory.rewardsObj, victory.victoryPP, victory.deadPP, victory.victoryBG, victory.deadBG }) hidden.SetActive(false);
	}

	/// <summary>The tutorial's run: learn the hacker skill from the book, walk to the truck, done. Each step locks features of the
	/// computer and the pinboard; the task list shows on the HUD; an arrow shows the way to the truck, and its zone is there, in the second step.</summary>
	static void BuildTutorial(WorldManager wm)
	{
		TutorialJobs tutorial = Add<TutorialJobs>("TutorialJobs");
		wm.tutorialJobs = tutorial;
		tutorial.computer = Object.FindObjectOfType<Computer>();
		tutorial.pinboard = Object.FindObjectOfType<Pinboard>();
		WebsiteButton Website(string name)
		{
			WebsiteButton website = Blanked(Add<WebsiteButton>(name, tutorial.computer.gameObject));
			website.lockedObj.SetActive(false);
			return website;
		}
		tutorial.storeButton = Website("StoreButton");
		tutorial.jobsButton = Website("JobsButton");
		tutorial.itemRequestsButton = Website("ItemRequestsButton");
		tutorial.tipsButton = Website("TipsButton");
		tutorial.furnitureButton = Website("FurnitureButton");

		TutorialJob Step(string id, params string[] tasks)
		{
			TutorialJob job = Add<TutorialJob>(id, tutorial.gameObject);
			job.mainScript = tutorial;
			job.jobID = id;
			foreach (string task in tasks) job.tasks.Add(new TutorialTask { taskDesc = task, jobToAccept = new List<JobInstance>() });
			tutorial.tutorialJobs.Add(job);
			return job;
		}
		TutorialJob learn = Step("learn", "learn the hacker skill");
		learn.tasks[0].completeIfSkillLearned = true;
		learn.tasks[0].skillID = "hackerSkill";
		learn.blockPinboard = learn.blockStore = learn.blockJobs = learn.blockItemRequests = learn.blockTips = learn.blockFurniture = true;
		learn.voiceSequences = Voices("tutorial welcome");
		Step("truck", "walk to the truck").blockStore = true;
		Step("end", "tutorial completed").endOfTutorial = true;

		SceneItem(SkillBook("hackerSkill", 100), new Vector3(4f, 1.5f, 6f));

		TutorialTrigger zone = Add<TutorialTrigger>("TruckZone");
		zone.transform.position = new Vector3(12f, 1f, -12f);
		Trigger(zone.gameObject, new Vector3(3f, 3f, 3f));
		zone.requiredJobID = "truck";
		zone.onPlayerEnter = zone.showMessage = true;
		zone.messageToShow = "this is your truck";

		// the truck's zone and the arrow are there in the truck step only, so a walk past the truck earlier leaves the zone's message for that step
		TutorialObject arrow = Add<TutorialObject>("TruckArrow");
		arrow.requiredJobID.Add("truck");
		arrow.objects.Add(Child("Arrow", arrow.gameObject, false));
		arrow.objects.Add(zone.gameObject);
		zone.gameObject.SetActive(false);

		GameObject hud = Child("TutorialHUD", null);
		hud.AddComponent<Canvas>();
		TutorialJobsUI list = Add<TutorialJobsUI>("TaskList", hud);
		list.refreshLayout = list.gameObject.AddComponent<RefreshLayoutUI>();
		list.uiObj = Blanked(Add<TutorialJobUI>("Task", list.gameObject));
		list.uiObj.gameObject.SetActive(false);
		Blanked(list);
	}

	/// <summary>An item lying in the scene, as a scene object of the session.</summary>
	static Pickupable SceneItem(Item item, Vector3 at)
	{
		GameObject go = Child(item.name, null);
		go.transform.position = at;
		go.AddComponent<NetworkObject>();
		go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		Pickupable pickup = go.AddComponent<Pickupable>();
		pickup.assignedItem = item;
		return pickup;
	}

	/// <summary>A piece of furniture standing on the hideout's floor, in a row along the far wall (slot 0, 1, ...).</summary>
	static T Furniture<T>(string name, int slot) where T : Component
	{
		GameObject go = Child(name, null);
		go.transform.position = new Vector3(-8f + slot * 2f, 0.4f, 12f);
		go.AddComponent<NetworkObject>();
		FurnitureObject furniture = go.AddComponent<FurnitureObject>();
		furniture.assignedFurniture = ScriptableObject.CreateInstance<Furniture>();
		furniture.assignedFurniture.furnitureName = name;
		go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
		return go.AddComponent<T>();
	}

	/// <summary>The player's skills, special abilities with their radial menu, and the minigames of the hideout's furniture.</summary>
	static void BuildPlayerExtras(FPP_Player player)
	{
		GameObject root = player.gameObject;
		Skill SkillOf(string id)
		{
			Skill skill = player.skillManager.skills.Find(s => s.skillID == id);
			if (skill != null) return skill;
			skill = Add<Skill>(id, player.skillManager.gameObject);
			skill.skillID = skill.skillName = id;
			player.skillManager.skills.Add(skill);
			return skill;
		}
		SkillOf("hackerSkill");
		SkillOf("weedKeeperSkill");
		SkillOf("interrogatorSkill");
		SkillOf("masterLockpickSkill").otherSkillRequired = SkillOf("advancedLockpickSkill");

		RadialMenuManager radial = player.radialMenuManager;
		UltimateRadialMenu menu = Add<UltimateRadialMenu>("AbilitiesMenu", radial.gameObject);
		radial.radialMenus.Add(menu);
		AbilitiesSelector selector = Blanked(menu.gameObject.AddComponent<AbilitiesSelector>());
		selector.radialMenu = menu;
		foreach (string id in new[] { "silence", "markLoot" })
		{
			SpecialAbility ability = Add<SpecialAbility>(id, player.abilitiesManager.gameObject);
			ability.abilityID = id;
			ability.abilityName = id + " name";
			ability.abilityDesc = id + " desc";
			ability.resetPerQuota = true;
			player.abilitiesManager.abilities.Add(ability);
			selector.buttons.Add(new AbilityButton { assignedAbility = ability });
			var button = new UltimateRadialMenu.UltimateRadialButton();
			button.unityEvent.AddListener(WithArgument(menu, id, player.abilitiesManager.ActivateAbility));
			button.unityEvent.AddListener(radial.Clicked);
			menu.UltimateRadialButtonList.Add(button);
		}
		player.abilitiesManager.abilities[0].onActivateDisableNoise = true;
		player.abilitiesManager.abilities[1].markLootOver500 = true;

		BuildTutorialsPage(player.pauseMenu);
		BuildPlayerNpcParts(player);

		if (player.minigameManager == null) player.minigameManager = Add<MinigameManager>("Minigames", root);
		MinigameManager minigames = player.minigameManager;
		minigames.player = player;
		minigames.terminalMinigame ??= TerminalMinigamePrefab();
		minigames.weedMinigame ??= WeedMinigamePrefab();
	}

	/// <summary>The tutorials page of the pause menu, which its main page's Tutorials button opens: the categories with their tutorials (buttons), and the selected one shown.</summary>
	static void BuildTutorialsPage(PauseMenu pause)
	{
		TutorialsPageUI page = Add<TutorialsPageUI>("TutorialsPage", pause.gameObject);
		pause.pages.Add(page.gameObject);
		Button open = MenuButton("Tutorials", pause.pages[0]);
		open.onClick.AddListener(WithArgument(open, pause.pages.Count - 1, pause.ActivatePage));
		page.tutorialCategoryObj = Child("Category", page.gameObject);
		Add<TextMeshProUGUI>("Name", page.tutorialCategoryObj);
		page.tutorialButton = Blanked(Add<TutorialButtonUI>("TutorialButton", page.gameObject));
		page.tutorialButton.pageScript = page;
		page.tutorialButton.gameObject.AddComponent<Button>().onClick.AddListener(page.tutorialButton.Click);
		page.tutorialButton.gameObject.SetActive(false);
		page.tutorialDescTxts.Add(Add<TextMeshProUGUI>("Desc", page.gameObject));
		Blanked(page);
		TutorialCategory Category(string name, params Tutorial[] tutorials)
		{
			TutorialCategory category = ScriptableObject.CreateInstance<TutorialCategory>();
			category.categoryName = name;
			category.tutorials.AddRange(tutorials);
			return category;
		}
		Tutorial Entry(string name, Sprite image, params string[] keys)
		{
			Tutorial tutorial = ScriptableObject.CreateInstance<Tutorial>();
			tutorial.tutorialName = name;
			tutorial.tutorialDesc = name + " desc";
			tutorial.tutorialImage = image;
			for (int i = 0; i < keys.Length; i++) tutorial.promptsToReplace.Add(new MinigameKey { key = "{key" + (i + 1) + "}", keyToReplaceWith = keys[i] });
			return tutorial;
		}
		page.categories.Add(Category("Basics", Entry("items", new Sprite { name = "Items" }, "Interact", "Drop"), Entry("moving", null)));
		page.categories.Add(Category("Minigames", Entry("lockpicking", null)));
		page.gameObject.SetActive(false);
	}

	static GameObject TerminalMinigamePrefab()
	{
		TerminalMinigame terminal = Prefab<TerminalMinigame>("TerminalMinigame");
		GameObject root = terminal.gameObject;
		for (int i = 0; i < 7; i++) terminal.pages.Add(Child("Page" + i, root, i == 0));
		MinigameTutorialUI hint = Add<MinigameTutorialUI>("Hint", root);
		hint.gameObject.AddComponent<CanvasGroup>();
		hint.gameObject.AddComponent<RefreshLayoutUI>();
		hint.minigameDescTxt = Add<TextMeshProUGUI>("HintText", hint.gameObject);
		hint.minigameDesc = "terminal hint";
		hint.keysToReplace.Add(new MinigameKey { key = "{key1}", keyToReplaceWith = "Escape" });
		terminal.hideoutItemButton = Add<HideoutItemButton>("HideoutItem", terminal.pages[1]);
		terminal.hideoutItemButton.terminal = terminal;
		terminal.hideoutItemButton.gameObject.AddComponent<Button>().onClick.AddListener(terminal.hideoutItemButton.Click);
		terminal.hideoutItemButton.gameObject.SetActive(false);
		Blanked(terminal.hideoutItemButton);
		// the menu bar over the pages: the furniture upgrades, the storage (the hideout's items, then the selected one on page 6), lost tools, credit exchange
		GameObject menu = Child("Menu", root);
		PageButton(terminal, menu, "Upgrades", 0);
		PageButton(terminal, menu, "Storage", 1).onClick.AddListener(terminal.GetHideoutItems);
		terminal.lostToolsButton = PageButton(terminal, menu, "Lost tools", 2);
		PageButton(terminal, menu, "Exchange", 3);
		MenuButton("Retrieve", terminal.pages[6], terminal.RetrieveItem);
		terminal.refundButton = MenuButton("Refund", terminal.pages[2], terminal.RefundLostTools);
		terminal.exchangeButtons = Child("ExchangeButtons", terminal.pages[3]);
		for (int option = 0; option < 2; option++)
		{
			Button exchange = MenuButton("Exchange " + (option + 1), terminal.exchangeButtons);
			exchange.onClick.AddListener(WithArgument(exchange, option, terminal.ExchangeCredits));
		}
		return Blanked(terminal).gameObject;
	}

	/// <summary>A button of the terminal's menu bar that opens one of its pages.</summary>
	static Button PageButton(TerminalMinigame terminal, GameObject menu, string name, int page)
	{
		Button button = MenuButton(name, menu);
		button.onClick.AddListener(WithArgument(button, page, terminal.OpenPage));
		return button;
	}

	/// <summary>A call with its argument, as a scene keeps a persistent call (a copy of the prefab calls its own copy).</summary>
	static UnityAction WithArgument(Component on, int argument, UnityAction<int> method)
	{
		CallArgument call = on.gameObject.AddComponent<CallArgument>();
		call.number = argument;
		call.withNumber.AddListener(method);
		return call.Invoke;
	}

	static UnityAction WithArgument(Component on, string argument, UnityAction<string> method)
	{
		CallArgument call = on.gameObject.AddComponent<CallArgument>();
		call.text = argument;
		call.withText.AddListener(method);
		return call.Invoke;
	}

	static GameObject WeedMinigamePrefab()
	{
		WeedMinigame weed = Prefab<WeedMinigame>("WeedMinigame");
		Blanked(weed);
		weed.imageToMatch.rectTransform.sizeDelta = new Vector2(100f, 100f);
		weed.weedImage.rectTransform.sizeDelta = Vector2.zero;
		return weed.gameObject;
	}
}

/// <summary>A persistent call's argument, stored with the call as a scene stores it: Invoke calls the method with it.</summary>
public sealed class CallArgument : MonoBehaviour
{
	public int number;
	public string text;
	public UnityEvent<int> withNumber = new UnityEvent<int>();
	public UnityEvent<string> withText = new UnityEvent<string>();

	public void Invoke()
	{
		withNumber.Invoke(number);
		withText.Invoke(text);
	}
}

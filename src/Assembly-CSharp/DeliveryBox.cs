/*
 * Runs a networked delivery box. Items inside a trigger sensor are valued and destroyed, and the
 * total is counted up on the box display before it is added to the quota. Finalizing then compares
 * the quota with its requirement: it pays out money and XP and advances the tier, triggers
 * victory, or fails the quota. SendOverItems on the state authority closes the cover and starts
 * CheckBoxValue, which ends in RPC_ActivateCalculation. Update on the state authority then ramps
 * the count up to finalValue and calls CalculationComplete, which adds the value and reopens the
 * cover. Update also refreshes the quota texts and shows the delayed golden card alert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fusion;
using I2.Loc;
using TMPro;
using UnityEngine;

public class DeliveryBox : NetworkBehaviour
{
	/// <summary>
	/// Update and every RPC read WM, so it must be cached here before they run.
	/// </summary>
	private void Start()
	{
		this.WM = WorldManager.Instance;
		this.quotaManager = this.WM.quotaManager;
		base.StartCoroutine(this.CheckLastDay());
	}

	/// <summary>
	/// Any peer may call this, and it runs on the state authority. It is ignored while a count, a
	/// finalize or a cover animation is in progress, or after the quota has failed.
	/// </summary>
	[Rpc(RpcSources.All, RpcTargets.StateAuthority)]
	public void RPC_FinalizeDelivery()
	{
		if (this.calculating || this.finalizing || this.boxCoverAnim.isPlaying || this.WM.quotaFailed)
		{
			return;
		}
		// The flag is set before the coroutine starts, so repeated calls during the 0.75 second
		// wait are dropped.
		this.finalizing = true;
		base.StartCoroutine(this.Finalize());
	}

	public void PlaySuccess()
	{
		this.sfx.PlayOneShot(this.quotaSuccessClip, 0.5f);
	}

	public IEnumerator Finalize()
	{
		yield return new WaitForSeconds(0.75f);
		this.finalizing = false;
		// In the no-time-limit mode an unmet quota just ends the coroutine without failing.
		if (this.WM.gameModes.GetGameMode().noTimeLimitAndDebt && this.quotaManager.currentQuota < this.quotaManager.requiredQuota)
		{
			yield break;
		}
		if (this.quotaManager.currentQuota >= this.quotaManager.requiredQuota)
		{
			if (this.quotaManager.currentQuota >= this.quotaManager.requiredQuota * 2)
			{
				this.WM.RPC_UnlockAchievement("DOUBLE_QUOTA");
				if (this.WM.difficultyManager.currentPreset >= 3)
				{
					this.WM.RPC_UnlockAchievement("DOUBLE_QUOTA_MASTER");
				}
				this.WM.challengesManager.RPC_AdvanceChallenge("double_quota");
			}
			if (this.quotaManager.currentQuota >= this.quotaManager.requiredQuota * 3)
			{
				this.WM.RPC_UnlockAchievement("TRIPLE_QUOTA");
			}
			// The early delivery bonus is days remaining × (requiredQuota / 10, integer division)
			// × (1 plus bonusForEarlyDelivery of each active bonus). For example, 3 days, a
			// required quota of 1000 and one active bonus of 0.5 give 3 × 100 × 1.5 = 450.
			float num = this.quotaManager.daysRemaining;
			float num2 = 1f;
			foreach (BonusPenalty bonusPenalty in this.WM.bonusManager.allBonuses)
			{
				if (bonusPenalty.isActive)
				{
					num2 += bonusPenalty.bonusForEarlyDelivery;
				}
			}
			float num3 = (float)Mathf.RoundToInt(num * (float)(this.quotaManager.requiredQuota / 10) * num2);
			if (this.WM.gameModes.GetGameMode().noTimeLimitAndDebt)
			{
				num3 = 0f;
			}
			// The player's cut is yourCut percent of currentQuota. For example, 1200 at 20 gives
			// 240.
			float num4 = (float)Mathf.RoundToInt((float)this.quotaManager.currentQuota * (this.quotaManager.yourCut / 100f));
			// One world XP is added per 50 of total payout, so 450 + 240 = 690 gives 13.8, rounded
			// to 14.
			this.WM.gainedWorldXP += Mathf.RoundToInt((num3 + num4) / 50f);
			int num5 = Mathf.RoundToInt(num3 + num4);
			// Player XP is 2.5% of the payout plus 0.75 × the preset's baseCut. A payout of 690
			// contributes 17.25 before the baseCut term and rounding.
			int num6 = Mathf.RoundToInt((float)num5 * 0.025f + this.WM.difficultyManager.GetCurrentPreset().baseCut * 0.75f);
			this.WM.RPC_AddMoney(num5);
			this.WM.RPC_AddXP(num6);
			// Victory returns before NextTier, so no finalize message or confetti is sent.
			if (this.quotaManager.remainingDebt - this.quotaManager.requiredQuota <= 0 && !this.WM.gameModes.GetGameMode().noTimeLimitAndDebt)
			{
				this.WM.victoryManager.RPC_ActivateVictory();
				yield break;
			}
			this.quotaManager.NextTier();
			// The next-quota value is read after NextTier has run.
			this.RPC_FinalizeMessage(num5, num6, (int)this.quotaManager.requiredQuotaSecured);
			this.RPC_SpawnConfetti();
		}
		else
		{
			this.quotaManager.ResetSecurity();
			this.WM.QuotaFailed();
		}
		yield break;
	}

	[Rpc]
	public void RPC_TriggerAnimation(string anim)
	{
		this.boxCoverAnim.Play(anim);
	}

	[Rpc]
	public void RPC_SpawnConfetti()
	{
		UnityEngine.Object.Instantiate<GameObject>(this.quotaConfetti, this.confettiSpawn.position, this.confettiSpawn.rotation);
	}

	/// <summary>
	/// Non-pickup detections are ignored, and an empty sensor returns true.
	/// </summary>
	public bool CheckIfAllItemsAreMasters()
	{
		bool result = true;
		foreach (GameObject detection in this.itemsSensor.Detections)
		{
			if (detection.GetComponent<Pickupable>() && !detection.GetComponent<NetworkObject>().HasStateAuthority)
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// If any pickup belongs to another peer, authority is requested and nothing is sent. The call
	/// has to be repeated once the transfer has happened.
	/// </summary>
	public void SendOverItems()
	{
		if (!base.HasStateAuthority || this.calculating)
		{
			return;
		}
		if (this.boxCoverAnim.isPlaying)
		{
			return;
		}
		if (!this.CheckIfAllItemsAreMasters())
		{
			this.ItemDetectedInBox();
			return;
		}
		this.RPC_TriggerAnimation("closeCover");
		base.StartCoroutine(this.CheckBoxValue());
	}

	/// <summary>
	/// Items are first made unusable and kinematic. After 0.35 s any player inside takes 999
	/// damage, and after another 0.25 s the remaining pickups are valued and destroyed.
	/// </summary>
	public IEnumerator CheckBoxValue()
	{
		foreach (GameObject gameObject in this.itemsSensor.GetDetections(null))
		{
			if (gameObject.GetComponent<Pickupable>())
			{
				gameObject.GetComponent<Pickupable>().RPC_SetUnusable();
				gameObject.GetComponent<Pickupable>().RPC_SetToKinematic(true);
			}
		}
		yield return new WaitForSeconds(0.35f);
		foreach (GameObject gameObject2 in this.itemsSensor.GetDetections(null))
		{
			if (gameObject2.GetComponent<FPP_Player>())
			{
				gameObject2.GetComponent<FPP_Player>().RPC_DealDamage(999f);
			}
		}
		yield return new WaitForSeconds(0.25f);
		int num = 0;
		int num2 = 0;
		if (this.itemsSensor.GetDetections(null).Count > 0)
		{
			foreach (GameObject gameObject3 in this.itemsSensor.GetDetections(null))
			{
				if (gameObject3.GetComponent<Pickupable>())
				{
					Pickupable component = gameObject3.GetComponent<Pickupable>();
					if (component.assignedItem.isGoldenCard)
					{
						this.WM.RPC_UnlockAchievement("USE_GOLDEN_CARD");
						if (!this.WM.bonusManager.CheckIfBonusActive(component.assignedItem.itemName))
						{
							this.RPC_GoldenCardAlert();
						}
						this.WM.bonusManager.ActivateBonus(component.assignedItem.itemName);
					}
					// A fake item adds half its damaged value, computed without the carry flag, to
					// a penalty. Its normal value is still added to the total below.
					if (component.customProperty.Contains("fake"))
					{
						num2 += this.WM.ReturnItemValueDamaged((int)component.assignedItem.value, (int)component.currentDamage, false) / 2;
					}
					// The value is the damaged value × multiplyValueForBox, doubled if the item is
					// the current hot item. For example, a damaged value of 80 with multiplier 1
					// becomes 160 when the item is hot.
					float num3 = (float)this.WM.ReturnItemValueDamaged((int)component.assignedItem.value, (int)component.currentDamage, component.assignedItem.hasToBeCarried);
					num3 *= (float)component.assignedItem.multiplyValueForBox;
					if (this.quotaManager.randomHotItems[this.quotaManager.currentHotItem] == component.assignedItem)
					{
						num3 *= 2f;
					}
					num += Mathf.RoundToInt(num3);
					component.RPC_Destroy(true, true);
				}
			}
		}
		// The sensor is cleared so the destroyed objects are not seen by the next send.
		this.itemsSensor.Clear();
		if (num2 > 0)
		{
			this.WM.RPC_FakeJewelryPenalty(num2);
		}
		this.RPC_ActivateCalculation(num);
		yield break;
	}

	/// <summary>
	/// Runs on every peer. Setting calculating also blocks finalizing and another send until the
	/// count finishes.
	/// </summary>
	[Rpc]
	public void RPC_ActivateCalculation(int val)
	{
		this.finalValue = (float)val;
		this.currentCalculatedValue = 0f;
		this.mainTxts.SetActive(false);
		this.calculatingTxts.SetActive(true);
		this.calculating = true;
	}

	/// <summary>
	/// Only pickups held by other peers are asked for, and the transfer is not awaited here.
	/// </summary>
	public void ItemDetectedInBox()
	{
		if (!base.HasStateAuthority)
		{
			return;
		}
		if (this.itemsSensor.Detections.Count > 0)
		{
			foreach (GameObject gameObject in this.itemsSensor.Detections)
			{
				if (gameObject.GetComponent<Pickupable>() && gameObject.GetComponent<NetworkObject>() && !gameObject.GetComponent<NetworkObject>().HasStateAuthority)
				{
					gameObject.GetComponent<NetworkObject>().RequestStateAuthority();
				}
			}
		}
	}

	/// <summary>
	/// The popup is shown by Update after its 5 second timer runs out.
	/// </summary>
	[Rpc]
	public void RPC_GoldenCardAlert()
	{
		this.showGoldenCardAlert = true;
		this.showCardPopupTimer = 5f;
	}

	[Rpc]
	public void RPC_DisableCalculation()
	{
		this.calculating = false;
		this.mainTxts.SetActive(true);
		this.calculatingTxts.SetActive(false);
	}

	/// <summary>
	/// The rounded value is added to the quota and announced before the displays are reset and the
	/// cover opens.
	/// </summary>
	public void CalculationComplete()
	{
		this.quotaManager.RPC_AddValue(Mathf.RoundToInt(this.finalValue));
		this.RPC_DeliveryMessage(Mathf.RoundToInt(this.finalValue));
		this.RPC_DisableCalculation();
		this.RPC_TriggerAnimation("openCover");
	}

	/// <summary>
	/// Each peer passes the message only to its own local player.
	/// </summary>
	[Rpc(RpcSources.StateAuthority, RpcTargets.All)]
	public void RPC_FinalizeMessage(int credits, int xp, int nextQuota)
	{
		if (this.WM.localPlayer != null && this.WM.localPlayer.HasStateAuthority)
		{
			this.WM.localPlayer.QuotaComplete(credits, xp, nextQuota);
		}
	}

	[Rpc(RpcSources.StateAuthority, RpcTargets.All)]
	public void RPC_LastDayWarning()
	{
		if (this.WM.localPlayer != null && this.WM.localPlayer.HasStateAuthority)
		{
			this.WM.localPlayer.LastDayWarning();
		}
	}

	/// <summary>
	/// A value of zero or less shows the bad "fresh air" message without the success sound.
	/// </summary>
	[Rpc]
	public void RPC_DeliveryMessage(int value)
	{
		if (!this.WM.isReadyToPlay() || this.WM.localPlayer == null)
		{
			return;
		}
		if (value > 0)
		{
			this.PlaySuccess();
			this.WM.localPlayer.ShowMessage(LocalizationManager.GetTranslation("delivered items worth", true, 0, true, false, null, null, true) + ": $" + value, 4.5f, "good", false);
			return;
		}
		this.WM.localPlayer.ShowMessage(LocalizationManager.GetTranslation("you delivered fresh air", true, 0, true, false, null, null, true), 4.5f, "bad", false);
	}

	public void UpdateText()
	{
		// The last-day marker shows only when daysRemaining is exactly 0.
		this.lastDayMarker.SetActive(this.quotaManager.daysRemaining == 0);
		this.currentQuotaTxt.text = "$" + this.quotaManager.currentQuota.ToString() + "/" + this.quotaManager.requiredQuota.ToString();
		if (this.WM.gameModes.GetGameMode().noTimeLimitAndDebt)
		{
			this.daysLeftObj.SetActive(false);
		}
		else
		{
			this.daysLeftObj.SetActive(true);
		}
		if (this.quotaManager.daysRemaining > 0)
		{
			this.daysLeftTxt.color = this.goodDayCol;
		}
		else
		{
			this.daysLeftTxt.color = this.badQuotaCol;
		}
		this.daysLeftTxt.text = "" + this.quotaManager.daysRemaining;
		// The hot item's name is shown through its localization key.
		this.hotItemNameTxt.text = LocalizationManager.GetTranslation(this.quotaManager.randomHotItems[this.quotaManager.currentHotItem].itemName, true, 0, true, false, null, null, true);
		if (this.quotaManager.currentQuota < this.quotaManager.requiredQuota)
		{
			this.currentQuotaTxt.color = this.badQuotaCol;
			return;
		}
		this.currentQuotaTxt.color = this.goodQuotaCol;
	}

	/// <summary>
	/// Polls once a second until the world is ready and all players have spawned, then checks once.
	/// With 0 days left, both challenges fail.
	/// </summary>
	public IEnumerator CheckLastDay()
	{
		while (!this.WM.isReadyToPlay() || !this.WM.allPlayersSpawned())
		{
			yield return new WaitForSeconds(1f);
		}
		if (base.HasStateAuthority)
		{
			if (this.WM.quotaManager.daysRemaining <= 0)
			{
				this.RPC_LastDayWarning();
				this.WM.challengesManager.RPC_FailChallenge("last_day");
			}
			if (this.WM.quotaManager.daysRemaining < 2)
			{
				this.WM.challengesManager.RPC_FailChallenge("less_than_two_days");
			}
		}
		yield break;
	}

	private void Update()
	{
		if (!this.WM.isReadyToPlay() || !this.WM.allPlayersSpawned())
		{
			return;
		}
		this.updateTxtTimer += Time.deltaTime;
		// The texts refresh at once while the animated value differs from the quota, and otherwise
		// once per second.
		if (Mathf.RoundToInt(this.lerpCurrentValue) != this.quotaManager.currentQuota)
		{
			this.updateTxtTimer = 0f;
			this.UpdateText();
		}
		if (this.updateTxtTimer >= 1f)
		{
			this.updateTxtTimer = 0f;
			this.UpdateText();
		}
		if (this.calculating)
		{
			this.calculationTxt.text = "$" + Mathf.RoundToInt(this.currentCalculatedValue).ToString();
		}
		// The animation speed grows with (requiredQuota + currentQuota) / 50, using integer
		// division. For example, 1000 + 500 gives 30, so the value moves 600 per second.
		this.lerpCurrentValue = Mathf.MoveTowards(this.lerpCurrentValue, (float)this.quotaManager.currentQuota, Time.deltaTime * 20f * (float)((this.quotaManager.requiredQuota + this.quotaManager.currentQuota) / 50));
		if (base.HasStateAuthority && this.calculating && !this.boxCoverAnim.isPlaying)
		{
			// The step is 3 × finalValue per second, so any total counts up in about a third of a
			// second once the cover stops. A finalValue of 0 completes on the first frame.
			this.currentCalculatedValue = Mathf.MoveTowards(this.currentCalculatedValue, this.finalValue, Time.deltaTime * 75f * (this.finalValue / 25f));
			if (this.currentCalculatedValue >= this.finalValue)
			{
				// calculating is cleared first so CalculationComplete runs only once.
				this.calculating = false;
				this.CalculationComplete();
			}
		}
		if (!this.showGoldenCardAlert)
		{
			return;
		}
		this.showCardPopupTimer -= Time.deltaTime;
		if (this.showCardPopupTimer <= 0f)
		{
			this.showGoldenCardAlert = false;
			this.WM.localPlayer.ShowMessage(LocalizationManager.GetTranslation("golden card popup", true, 0, true, false, null, null, true), 4.5f, "good", false);
			this.WM.localPlayer.sfxSource.PlayOneShot(this.goldenCardClip, 0.4f);
		}
	}

	[HideInInspector]
	public WorldManager WM;

	public QuotaManager quotaManager;

	public DroneDeliverySystem droneDelivery;

	public GameObject mainTxts;

	public TextMeshProUGUI currentQuotaTxt;

	public GameObject daysLeftObj;

	public TextMeshProUGUI daysLeftTxt;

	public GameObject calculatingTxts;

	public TextMeshProUGUI calculationTxt;

	public TextMeshProUGUI hotItemNameTxt;

	public GameObject lastDayMarker;

	public Transform confettiSpawn;

	public GameObject quotaConfetti;

	/// <summary>
	/// Networked so every peer's display shows the authority's running count.
	/// </summary>
	[Networked]
	public float currentCalculatedValue { get; set; }

	/// <summary>
	/// Set on every peer by RPC_ActivateCalculation, and the target of the count.
	/// </summary>
	private float finalValue;

	/// <summary>
	/// A local flag on each peer, set and cleared by the calculation RPCs.
	/// </summary>
	private bool calculating;

	private bool finalizing;

	private float updateTxtTimer;

	/// <summary>
	/// The displayed quota that moves toward currentQuota and triggers text refreshes.
	/// </summary>
	private float lerpCurrentValue;

	public Color32 goodQuotaCol;

	public Color32 badQuotaCol;

	public Color32 goodDayCol;

	public Animation boxCoverAnim;

	public Micosmo.SensorToolkit.TriggerSensor itemsSensor;

	public AudioSource sfx;

	public AudioClip quotaSuccessClip;

	public AudioClip goldenCardClip;

	/// <summary>
	/// Set by RPC_GoldenCardAlert, and cleared in Update when the popup is shown.
	/// </summary>
	private bool showGoldenCardAlert;

	private float showCardPopupTimer;
}

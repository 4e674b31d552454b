/*
 * Runs per-frame health, stamina, sleepiness and hit feedback for a networked first-person player,
 * plus a resurrection RPC, a ledge-jump sound RPC and interaction helpers. PlayerHealth reads
 * shared fields such as damage, sleepiness and hit timers, and turns them into death,
 * regeneration, screen effects, heartbeat audio and UI fills. It scales by Time.deltaTime, so it
 * expects one call per frame.
 */
using UnityEngine;
using System.Linq;
using Fusion;

public partial class FPP_Player : NetworkBehaviour
{
    /// <summary>
    /// Any peer may call this, but the resurrection coroutine runs only on the state authority.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_RessurectPlayer(bool respawnAtSpawn = false, bool fullHealth = false)
    {
        StartCoroutine(RessurectSequence(respawnAtSpawn, fullHealth));
    }

    public void PlayerHealth()
	{

		// The isDead check keeps PlayerDeath from firing again on later frames while the death
		// condition still holds.
		if (damage >= maxDamage || sleepiness >= 100f)
		{
			if (!isDead)
            {
				PlayerDeath();
            }
		}

		//Health functions
		if (healthRegenerationCooldown)
		{
			healthRegenerationCooldownTimer += Time.deltaTime;
			// After a hit, regeneration stays paused for 5 seconds before damage starts healing.
			if (healthRegenerationCooldownTimer >= 5)
			{
				healthRegenerationCooldownTimer = 0;
				healthRegenerationCooldown = false;
			}
		}
		else
		{
			if (damage >= minDamageRegen)
			{
				if (regenerationSpeed > 0)
				{
					float normalizedSpeed = regenerationSpeed;
					// Below half of maxDamage, healing runs at half speed: with regenerationSpeed
					// 4 and maxDamage 100, damage 40 heals 2 per second.
					if (damage < maxDamage * 0.5f)
					{
						normalizedSpeed = normalizedSpeed * 0.5f;
					}

					damage -= Time.deltaTime * normalizedSpeed;
				}
			}
		}

		if (currentStamina < 25 || staminaCooldown)
		{
			if (WM.gameSettings.gameSettingsData.staminaEffect)
			{
				staminaEffect.weight = Mathf.Lerp(staminaEffect.weight, 1f, Time.deltaTime * 5f);
			}
			else
            {
				staminaEffect.weight = Mathf.MoveTowards(staminaEffect.weight, 0f, Time.deltaTime * 2.5f);
			}
			
		}
		else
		{
			staminaEffect.weight = Mathf.MoveTowards(staminaEffect.weight, 0f, Time.deltaTime * 2.5f);
		}
		// Example: damage 80 with maxDamage 100 gives 0.24, then 0.3 after the 75+ boost, then
		// 0.375 during a hit effect, capped at 1 below.
		float currentBleed = damage / maxDamage * 0.3f;

		if (damage >= 75)
		{
			currentBleed *= 1.25f;
		}

		if (hitEffect)
		{
			currentBleed *= 1.25f;


			// The camera kick applies only in the first 0.05 s, and the hit effect ends after 0.25
			// s.
			if (hitEffectTimer < 0.05f)
			{
                myCamera.transform.localEulerAngles += new Vector3(cameraRotatePower * Time.deltaTime * 10, 0, 0);

				transform.localEulerAngles += new Vector3(0, cameraRotatePower * Time.deltaTime * 15, 0);
			}

			hitEffectTimer += Time.deltaTime;

			if (hitEffectTimer > 0.25f)
			{
				hitEffectTimer = 0;
				hitEffect = false;
			}
		}

		if (currentBleed > 1)
		{
			currentBleed = 1;
		}

		float bleedSpeed = 1f;

		// During the first 2.5 s of playtime the bleed overlay converges 25 times faster.
		if (playtime < 2.5f)
		{
			bleedSpeed = 25f;
		}

		if(hitEffect)
        {
			currentBleedPower = currentBleed;
		}
		else if (damage > 50)
		{
			currentBleedPower = Mathf.Lerp(currentBleedPower, currentBleed, Time.deltaTime * bleedSpeed);
		}
		else
		{
			currentBleedPower = Mathf.Lerp(currentBleedPower, 0f, Time.deltaTime * bleedSpeed);
		}

		if (damage >= 75)
		{
			heartbeatSource.volume = Mathf.Lerp(heartbeatSource.volume, damage / 100 , Time.deltaTime);

			if (heartbeatSource.volume >= 0.01f && !heartbeatSource.isPlaying)
			{
				heartbeatSource.Play();
			}
		}
		else
		{
			heartbeatSource.volume = Mathf.Lerp(heartbeatSource.volume, 0, Time.deltaTime);

			if (heartbeatSource.volume <= 0.01f && heartbeatSource.isPlaying)
			{
				heartbeatSource.Stop();
			}
		}
		if (currentBleedPower > 0.01f)
		{
			bleedEffect.enabled = true;
		}
		else
		{
			bleedEffect.enabled = false;
		}

		bleedEffect.BloodAmount = currentBleedPower;

		damageFillImage.fillAmount = damage / maxDamage;
		damageFillImage2.fillAmount = damage / maxDamage;

		standingUI.SetActive(!crouching);
		crouchedUI.SetActive(crouching);

		armorUI.SetActive(hasArmor);
		armorFillImage.fillAmount = armorHealth / 100f;

		if (sleepiness > 0)
		{
			sleepinessCooldown -= Time.deltaTime;
			if (sleepinessCooldown <= 0)
			{
				sleepinessCooldown = 0f;
				// Sleepiness drops 10 per second once its cooldown reaches zero; sleepiness 40
				// gives a dizzy size of 0.6.
				sleepiness -= Time.deltaTime * 10;
			}

			dizzyPower = (100 - sleepiness) / 100;
			dizzyEffect.Size = dizzyPower;
			dizzyEffect.enabled = true;
		}
		else
		{
			dizzyPower = 1f;
			dizzyEffect.enabled = false;
		}
	}

    #region RPCs

    [Rpc]
    public void RPC_LedgeJumpSound()
    {
        sfxSource.PlayOneShot(ledgeJumpClip, 0.3f);
    }

    #endregion

    #region Interaction

    public void CarryFurniture(FurnitureObject obj)
    {
        // Passes the detected furniture to the weapon manager, then blocks further interaction.
        weaponManager.CarryFurniture(currentDetected.GetComponent<FurnitureObject>());
        canInteract = false;
    }

	public void InteractSensorLost()
    {
		currentDetected = null;
		interactUI.StopInteractFill();
		interactUI.DestroyPrompts();
    }
    #endregion
}

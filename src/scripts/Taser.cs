/*
 * Shows the taser's arc effect while the wielder's `manager.attacking` flag is set. It flips the
 * sprite, flickers the light and loops the sound, then switches all three off when the attack
 * ends. On the owning peer, a copy with `onlyWorkForOthers` stays dark.
 */
using Fusion;
using UnityEngine;

public class Taser : MonoBehaviour
{
    public NetworkObject networkObj;
    public SpriteRenderer sprite;
    public WeaponManager manager;
    public Light taserLight;
    public AudioSource taserSource;
    public bool onlyWorkForOthers;

    private float changeSpriteTimer;
    private float taserLightTimer;
    private void Start()
    {
        
    }

    private void Update()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // On the owning peer the effect is hidden, so only other peers see it.
        if (onlyWorkForOthers && networkObj.HasStateAuthority)
        {
            taserLight.enabled = false;
            sprite.enabled = false;
            return;
        }

        if (manager.attacking)
        {
            sprite.enabled = true;
            taserLight.enabled = true;
            changeSpriteTimer += Time.deltaTime;
            taserLightTimer += Time.deltaTime;

            if (!taserSource.isPlaying) taserSource.Play();

            // Every 0.05 s the arc flips horizontally. `Random.Range(0, 5)` returns an int from 0
            // to 4, so the vertical flip happens on 2 of 5 ticks, or 40%.
            if (changeSpriteTimer > 0.05f)
            {
                changeSpriteTimer = 0;
                sprite.flipX = !sprite.flipX;
                if (UnityEngine.Random.Range(0, 5) >= 3)
                {
                    sprite.flipY = !sprite.flipY;
                }
            }
            // The light flickers with a 0.1 s period, just like the blowtorch but with a faster
            // blend.
            if (taserLightTimer > 0.1f) taserLightTimer = 0;

            if (taserLightTimer > 0.05f)
            {
                taserLight.intensity = Mathf.Lerp(taserLight.intensity, 0.75f, Time.deltaTime * 20);
            }
            else
            {
                taserLight.intensity = Mathf.Lerp(taserLight.intensity, 2, Time.deltaTime * 20);
            }
        }
        else
        {
            taserLight.enabled = false;
            sprite.enabled = false;

            // Unlike the blowtorch, the sound stops at once rather than fading out.
            if (taserSource.isPlaying) taserSource.Stop();
        }
    }
}

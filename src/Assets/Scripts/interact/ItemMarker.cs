/*
 * Keeps a colored marker sprite on a pickup and shows it only when item markers are enabled and
 * the local player and pickup are in a suitable state. Update checks every 0.1 seconds of unscaled
 * time, so it runs while the game is paused, and destroys the marker once its pickup is gone or
 * inactive.
 */
using UnityEngine;

public class ItemMarker : MonoBehaviour
{
    public Pickupable assignedPickup;
    public SpriteRenderer spriteRenderer;

    Rigidbody pickupRigid;
    Collider itemCollider;

    GameSettings settings;

    bool assigned;

    void Start()
    {
        settings = GameSettings.Instance;
    }

    public void AssignPickup(Pickupable pp, Color32 color)
    {
        assignedPickup = pp;
        assigned = true;

        pickupRigid = pp.GetComponent<Rigidbody>();
        itemCollider = pp.gameObject.GetComponentInChildren<Collider>();

        spriteRenderer.color = color;
        // Stays hidden until the first Update check decides visibility.
        spriteRenderer.enabled = false;
    }
    float checkMarkerTimer = 0f;
    void Update()
    {
        if (assigned)
        {
            checkMarkerTimer += Time.unscaledDeltaTime;
            if (checkMarkerTimer >= 0.1f) {
                checkMarkerTimer = 0f;
                if (assignedPickup != null && assignedPickup.gameObject.activeInHierarchy)
                {
                    if (itemCollider == null)
                    {
                        transform.position = assignedPickup.transform.position;
                    }
                    else
                    {
                        // A collider on the pickup or its children gives a bounds center; without
                        // one the pickup's pivot is used.
                        transform.position = itemCollider.bounds.center;
                    }
                }
                else
                {
                    Destroy(gameObject);
                    return;
                }

                // A pickup counts as settled with no Rigidbody, a kinematic one, or speed under
                // 0.5 units per second, so moving items stay unmarked.
                bool kinematicCheck = pickupRigid == null || pickupRigid.velocity.magnitude < 0.5f || pickupRigid.isKinematic;

                spriteRenderer.enabled = settings.gameSettingsData.showItemMarkers && WorldManager.Instance.localPlayer != null && !assignedPickup.collisionsDisabled && kinematicCheck && !WorldManager.Instance.localPlayer.minigameActive && !WorldManager.Instance.localPlayer.pauseActive && !WorldManager.Instance.localPlayer.drivingCar;
            }
        }
    }
}

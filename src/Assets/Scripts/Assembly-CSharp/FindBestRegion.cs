/*
 * Fetches the available Fusion regions once at startup, sorts them by ping with the lowest first,
 * and hands the list to mainMenu, then destroys itself whether it succeeds or fails. It skips or
 * abandons the lookup if a NetworkManager instance already exists.
 */
using Fusion;
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using UnityEngine;

public class FindBestRegion : MonoBehaviour
{
    public MainMenu mainMenu;

    IEnumerator Start()
    {
        GetBestRegion();
        yield break;
    }

    async void GetBestRegion() {
        if (NetworkManager.Instance != null)
        {
            Destroy(gameObject);
            return; // Cancel if found
        }

        _cts = new CancellationTokenSource();

        try
        {
            var regions = await NetworkRunner.GetAvailableRegions(cancellationToken: _cts.Token);

            // Rechecked after the await, because this object may have been destroyed, or a
            // NetworkManager created, while the request was pending.
            if (this == null || NetworkManager.Instance != null)
            {
                Debug.LogWarning("Found NetworkManager - aborting region check");
                Destroy(gameObject);
                return;
            }

            if (regions == null || regions.Count == 0)
            {
                Debug.LogWarning("No regions available.");
                Destroy(gameObject);
                return;
            }

            regions = regions.OrderBy((r) => r.RegionPing).ToList();

            mainMenu.regions = regions;
            Destroy(gameObject);
        }
        catch (OperationCanceledException)
        {
            Destroy(gameObject);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
            Destroy(gameObject);
        }
    }

    CancellationTokenSource _cts;
}

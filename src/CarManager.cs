/*
 * Moves the local player into and out of a car as driver or passenger, and keeps the hidden player
 * pinned to the car while seated. DriveCar and DriveCarAsPassenger store the player and car,
 * disable the player, send the enter RPCs and turn on the car camera. Update then follows the car
 * each frame and calls ExitCar or ExitCarAsPassenger to reverse those steps, either on input or
 * when a passenger's car stops running.
 */
using UnityEngine;

public class CarManager : MonoBehaviour
{
    public SCC_Camera carCamera;
    public CarController currentCar;
    private FPP_Player player;
    public bool drivingCar;
    public bool drivingCarAsPassenger;
    /// <summary>
    /// Exit point used by ExitCarAsPassenger, taken from the car's playersInCar count at the moment
    /// of entry.
    /// </summary>
    public int passengerExitPointIndex;
    /// <summary>
    /// While true, Update ignores exit input; it is set for 0.5 seconds on every entry and counted
    /// down through exitCarDelayTimer.
    /// </summary>
    public bool exitCarDelay;
    private float exitCarDelayTimer;

    public void DriveCar(FPP_Player playerr, Transform car)
    {
        // Update and ExitCar dereference this player later, which is safe only because drivingCar
        // becomes true as the last step.
        player = playerr;
        player.DisablePlayer();
        player.fadeUI.Stop();
        player.fadeUI.Play();
        CursorLockManager.Instance.LockCursor(true);
        player.RPC_DriveCar(true, car.GetComponent<Fusion.NetworkObject>().Id);
        currentCar = car.GetComponent<CarController>();
        currentCar.engineOn = true;
        currentCar.RPC_DoorSound();
        currentCar.SpawnStolenSensor();
        currentCar.playerNickname = player.nickname;
        currentCar.RPC_IncreasePlayersInCar(true);
        if (currentCar.carTrunk != null)
        {
            currentCar.carTrunk.RPC_LockPickupables();
        }
        carCamera.AssignCar(currentCar);
        carCamera.gameObject.SetActive(true);
        exitCarDelay = true;
        exitCarDelayTimer = 0.5f;
        drivingCar = true;
    }

    public void ExitCar()
    {
        if (!drivingCar)
        {
            return;
        }
        // The driver always leaves through exit point 0; only that point's yaw is kept, so the
        // player stands upright whatever the car's tilt.
        Transform exitTransform = currentCar.GetExitTransform(0);
        if (exitTransform != null)
        {
            player.SetPlayerPosition(exitTransform.position, new Vector3(0f, exitTransform.eulerAngles.y, 0f), true);
        }
        else
        {
            player.SetPlayerPosition(currentCar.transform.position + new Vector3(0f, 1f, 0f), new Vector3(0f, currentCar.transform.eulerAngles.y, 0f), true);
        }
        carCamera.gameObject.SetActive(false);
        currentCar.engineOn = false;
        currentCar.RPC_DoorSound();
        currentCar.playerNickname = "";
        currentCar.RPC_IncreasePlayersInCar(false);
        if (currentCar.carTrunk != null)
        {
            currentCar.carTrunk.RPC_UnblockPickupables();
        }
        // currentCar is cleared only after every call that needs it, and together with the flag,
        // because Update reads it only while a driving flag is set.
        currentCar = null;
        drivingCar = false;
        player.EnablePlayer(true);
        player.RPC_DriveCar(false, default);
        player.fadeUI.Stop();
        player.fadeUI.Play();
    }


    public void DriveCarAsPassenger(FPP_Player playerr, Transform car)
    {
        player = playerr;
        player.DisablePlayer();
        player.fadeUI.Stop();
        player.fadeUI.Play();
        CursorLockManager.Instance.LockCursor(true);
        player.RPC_DriveCarAsPassenger(true, car.GetComponent<Fusion.NetworkObject>().Id);
        currentCar = car.GetComponent<CarController>();
        // Read before RPC_IncreasePlayersInCar is sent, so it holds the count as it stood on
        // entry: if playersInCar reads 1 here, this passenger later exits via GetExitTransform(1),
        // while the driver always uses 0.
        passengerExitPointIndex = currentCar.playersInCar;
        currentCar.RPC_IncreasePlayersInCar(true);
        currentCar.RPC_DoorSound();
        carCamera.AssignCar(currentCar);
        carCamera.gameObject.SetActive(true);
        exitCarDelay = true;
        exitCarDelayTimer = 0.5f;
        drivingCarAsPassenger = true;
    }

    public void ExitCarAsPassenger()
    {
        if (!drivingCarAsPassenger)
        {
            return;
        }
        Transform exitTransform = currentCar.GetExitTransform(passengerExitPointIndex);
        if (exitTransform != null)
        {
            player.SetPlayerPosition(exitTransform.position, new Vector3(0f, exitTransform.eulerAngles.y, 0f), true);
        }
        else
        {
            player.SetPlayerPosition(currentCar.transform.position + new Vector3(0f, 1f, 0f), new Vector3(0f, currentCar.transform.eulerAngles.y, 0f), true);
        }
        carCamera.gameObject.SetActive(false);
        currentCar.RPC_DoorSound();
        currentCar.RPC_IncreasePlayersInCar(false);
        currentCar = null;
        drivingCarAsPassenger = false;
        if (player.pauseActive)
        {
            player.DisablePauseMenu();
        }
        if (player.chatActive)
        {
            player.BlockPlayerChat(false);
        }
        player.EnablePlayer(true);
        player.RPC_DriveCarAsPassenger(false, default);
        player.fadeUI.Stop();
        player.fadeUI.Play();
    }

    private void Update()
    {
        if (drivingCar || drivingCarAsPassenger)
        {
            // Keeps the hidden player under the car: with the car at y = 10, a driver sits at 9.5
            // and a passenger at 8.
            float heightPosDecrease = drivingCar ? 0.5f : 2f;
            player.transform.position = currentCar.transform.position - new Vector3(0f, heightPosDecrease, 0f);
            player.transform.rotation = currentCar.transform.rotation;
            if (exitCarDelay)
            {
                exitCarDelayTimer -= Time.deltaTime;
                if (exitCarDelayTimer <= 0f)
                {
                    exitCarDelay = false;
                }
            }
            // A passenger is ejected as soon as the car's engineOn reads false, without waiting
            // for input or the exit delay.
            if (drivingCarAsPassenger && !currentCar.engineOn)
            {
                ExitCarAsPassenger();
            }
            else if (player.rewiredPlayer.GetButtonDown("Interact") || player.rewiredPlayer.GetButtonDown("B Button"))
            {
                if (!exitCarDelay)
                {
                    if (drivingCar)
                    {
                        // Drivers may leave only at currentSpeed 7.5 or below, and a press at
                        // higher speed is dropped; passengers can leave at any speed.
                        if (currentCar.currentSpeed <= 7.5f)
                        {
                            ExitCar();
                        }
                    }
                    else if (drivingCarAsPassenger)
                    {
                        ExitCarAsPassenger();
                    }
                }
            }
        }
    }
}

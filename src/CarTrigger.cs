/*
 * Lets the local player enter a car. When the car is occupied the player joins as a passenger;
 * otherwise the car's state authority is claimed, and the player drives once it is granted.
 */
using Fusion;
using InsaneSystems.Radar;
using UnityEngine;

public class CarTrigger : NetworkBehaviour
{
    public CarController carScript;
    private bool checkIfCanDrive;
    private float checkTimer;

    public void RequestToDrive()
    {
        if (carScript.playersInCar > 0)
        {
            DriveCarAsPassenger();
        }
        else
        {
            // An empty car first needs state authority; Update then polls every 0.05 seconds and
            // calls DriveCar once HasStateAuthority is true.
            checkTimer = 0f;
            carScript.gameObject.GetComponent<NetworkObject>().RequestStateAuthority();
            checkIfCanDrive = true;
        }
    }

    [Rpc]
    public void RPC_EnableRadarIcon()
    {
        if (carScript.GetComponent<RadarObject>())
        {
            carScript.GetComponent<RadarObject>().enabled = true;
        }
    }

    public void DriveCarAsPassenger()
    {
        WorldManager.Instance.carManager.DriveCarAsPassenger(WorldManager.Instance.localPlayer, carScript.transform);
    }

    public void DriveCar()
    {
        WorldManager.Instance.carManager.DriveCar(WorldManager.Instance.localPlayer, carScript.transform);
    }

    private void Update()
    {
        if (checkIfCanDrive)
        {
            checkTimer += Time.deltaTime;
            if (checkTimer > 0.05f)
            {
                checkTimer = 0f;
                if (WorldManager.Instance.localPlayer != null && WorldManager.Instance.localPlayer.CheckIfCanInteract())
                {
                    if (HasStateAuthority)
                    {
                        DriveCar();
                    }
                }
                else
                {
                    // Polling stops only when there is no local player or CheckIfCanInteract
                    // returns false.
                    checkIfCanDrive = false;
                }
            }
        }
    }
}

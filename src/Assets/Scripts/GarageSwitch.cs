using Fusion;
using UnityEngine;

public class GarageSwitch : NetworkBehaviour
{
    public GarageDoor garageDoor;

    public AudioSource clickSound;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void Use()
    {
        if(!garageDoor.forcedOpen)
            garageDoor.RPC_Open();

        RPC_Sound();
    }

    [Rpc]
    public void RPC_Sound()
    {
        clickSound.PlayOneShot(clickSound.clip);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

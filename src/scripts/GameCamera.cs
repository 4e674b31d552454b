/*
 * Registers this object's game object with the GameSettings instance on start and removes it on
 * destroy, skipping both when no instance exists.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    void Start()
    {
        if(GameSettings.Instance != null)
        {
            GameSettings.Instance.AddGameCamera(this.gameObject);
        }
    }
    void OnDestroy()
    {
        if (GameSettings.Instance != null)
        {
            GameSettings.Instance.RemoveGameCamera(this.gameObject);
        }
    }
}

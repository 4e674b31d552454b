/*
 * Shows a nickname on a trophy. Start polls once a second until the world is ready and all players
 * have spawned. The state authority then writes its local player's nickname to a networked
 * property, and Update copies that value to the label each frame until a non-empty value is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using TMPro;

public class GoldTrophy : NetworkBehaviour
{
    public TextMeshPro nicknameTxt;
    [Networked] string nickname { get; set; }
    bool isReady;
    bool setNickname;
    IEnumerator Start()
    {
        while(!WorldManager.Instance.isReadyToPlay() || !WorldManager.Instance.allPlayersSpawned())
        {
            yield return new WaitForSeconds(1f);
        }
        isReady = true;
        if(HasStateAuthority)
        {
            nickname = WorldManager.Instance.localPlayer.nickname;
        }
    }
    void Update()
    {
        if (!isReady || setNickname) return;
        if(nicknameTxt.text != nickname)
        {
            nicknameTxt.text = nickname;
            setNickname = !string.IsNullOrEmpty(nickname);
        }
    }
}

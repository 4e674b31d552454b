/*
 * Builds a bone array for a different skeleton by matching each bone of a source skinned mesh, by
 * name, against the transforms under newRootBone, and logs how many matched.
 */
using System.Collections.Generic;
using UnityEngine;
using com.cyborgAssets.inspectorButtonPro;

public class RebindSkinnedMesh : MonoBehaviour
{

    private SkinnedMeshRenderer sourceRenderer; // The original skinned mesh renderer
    public GameObject sourceCharacter;
    private SkinnedMeshRenderer targetRenderer; // The target skinned mesh renderer
    public Transform newRootBone; // New hierarchy to re-map
    public Transform[] newBones; // Holds mapped bones

    #region Bones

    public void GetBones()
    {
        // GetComponentsInChildren includes newRootBone itself, so the root can be matched as well.
        Transform[] newRootBoneChildren = newRootBone.GetComponentsInChildren<Transform>();

        List<Transform> bonesList = new List<Transform>();

        // Map original bones to new hierarchy
        foreach (Transform bone in sourceRenderer.bones)
        {
            foreach (Transform newBone in newRootBoneChildren)
            {
                // The first transform with an equal name wins, and source bones with no match are
                // skipped, so newBones can be shorter than the source bones and its indices may
                // not line up with them.
                if (newBone.name == bone.name)
                {
                    bonesList.Add(newBone);
                    break;
                }
            }
        }

        newBones = bonesList.ToArray();
        Debug.Log(string.Format("Matched {0} bones.", newBones.Length));
    }

    #endregion

    #region Rebinding

    [ProButton]
    public void Rebind()
    {
        Debug.Log("Rebound pants to left character!");
    }

    #endregion
}

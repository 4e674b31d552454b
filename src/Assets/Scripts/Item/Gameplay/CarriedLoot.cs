/*
 * Holds a carried item at an offset from the local pose it had when GetOriPos ran, with separate
 * position and rotation offsets for first- and third-person views. The inspector buttons store the
 * current difference from that pose, so GetOriPos has to run first to give both the buttons and
 * Update a base pose.
 */
using UnityEngine;
using com.cyborgAssets.inspectorButtonPro;

public class CarriedLoot : MonoBehaviour
{
    public Vector3 extraPositionFPP;
    public Vector3 extraRotationFPP;
    public Vector3 extraPositionTPP;
    public Vector3 extraRotationTPP;
    public bool isTPP;

    Vector3 oriPos;
    Vector3 oriRot;
    bool gotOri;

    private void Start() {
        // Layer 3 goes to the whole hierarchy only when isTPP is false at Start; a third-person
        // copy keeps its layers.
        if (!isTPP) {
            Transform[] allTransforms = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform t in allTransforms) {
                t.gameObject.layer = 3;
            }
        }
    }

    [ProButton]
    public void GetPosAndEulerAnglesFPP()
    {
        // Capturing while Update is not yet applying offsets records exactly how far the item was
        // moved by hand from the stored pose.
        extraPositionFPP = transform.localPosition - oriPos;
        extraRotationFPP = transform.localEulerAngles - oriRot;
    }

    [ProButton]
    public void GetPosAndEulerAnglesTPP()
    {
        extraPositionTPP = transform.localPosition - oriPos;
        extraRotationTPP = transform.localEulerAngles - oriRot;
    }

    public void GetOriPos(bool tpp)
    {
        isTPP = tpp;
        oriPos = transform.localPosition;
        oriRot = transform.localEulerAngles;

        gotOri = true;
    }

    void Update() {
        if (gotOri)
        {
            if (isTPP)
            {
                transform.localPosition = (oriPos + extraPositionTPP);
                transform.localEulerAngles = (oriRot + extraRotationTPP);
            }
            else
            {
                transform.localPosition = (oriPos + extraPositionFPP);
                transform.localEulerAngles = (oriRot + extraRotationFPP);
            }
        }
    }
}

/*
 * Moves a fuse between its fitted pose and a taken-off pose. Start records the starting pose.
 * Hovering toggles the highlight and clicking passes the fuse to the minigame's TakeOffFuse, but
 * only when no controller is in use. Update then eases the fuse toward takenOffPosition or back.
 */
using UnityEngine;
using HighlightPlus;

public class Fuse : MonoBehaviour
{
	private Vector3 oriPos;
	private Quaternion oriRot;

	public FuseMinigame minigame;
	public HighlightEffect highlight;
	public Transform takenOffPosition;
	public FuseLight fuseLight;

	public bool isTakenOff;

	private void Start()
	{
		oriRot = transform.rotation;
		oriPos = transform.position;
	}

	private void OnMouseEnter()
	{
		if (!minigame.player.WM.gameSettings.usingController)
			highlight.highlighted = true;
	}
	private void OnMouseExit()
	{
		if (!minigame.player.WM.gameSettings.usingController)
			highlight.highlighted = false;
	}
	private void OnMouseDown()
	{
		if (!minigame.player.WM.gameSettings.usingController)
			minigame.TakeOffFuse(this);
	}

	private void Update()
	{
		if (isTakenOff)
		{
			// Each frame covers a fixed share of the remaining gap (about 0.083 at 60 fps), so the
			// motion slows near the target.
			transform.position = Vector3.Lerp(transform.position, takenOffPosition.position, Time.deltaTime * 5f);
			transform.rotation = Quaternion.Lerp(transform.rotation, takenOffPosition.rotation, Time.deltaTime * 5f);
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, oriPos, Time.deltaTime * 7.5f);
			transform.rotation = Quaternion.Lerp(transform.rotation, oriRot, Time.deltaTime * 7.5f);
		}
	}
}

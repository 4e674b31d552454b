/*
 * Networked state of a challenge: active, completed, progress count, failed, and whether its
 * reward was claimed.
 */
using Fusion;

public partial class Challenge : NetworkBehaviour
{
    [Networked] public bool isActive { get; set; }
    [Networked] public bool isCompleted { get; set; }
    [Networked] public int currentComplete { get; set; }
    [Networked] public bool isFailed { get; set; }
    [Networked] public bool rewardClaimed { get; set; }
}

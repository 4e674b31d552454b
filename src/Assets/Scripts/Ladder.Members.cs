/*
 * Declares a public blockUse flag on the networked Ladder class.
 */
using Fusion;

public partial class Ladder : NetworkBehaviour
{
    public bool blockUse;
}

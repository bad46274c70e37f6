/*
 * Passes Unity's renderer visibility callbacks to the assigned NPC, calling SetVisible with true
 * or false.
 */
using UnityEngine;

/// <summary>
/// 目前用来当作NPC的虚拟视线
/// </summary>
public class NPCHelper : MonoBehaviour
{
    public IWNPCMovement NPC;

    private void OnBecameVisible()
    {
        NPC.SetVisible(true);
    }

    private void OnBecameInvisible()
    {
        NPC.SetVisible(false);
    }
}

/*
 * Records which NPCAgent objects currently claim this object, holding them in a set so each agent
 * counts once. IsAvailable reports whether fewer than AgentLimit agents hold it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPCAgentTarget : MonoBehaviour
{
    public int AgentLimit = 1;

    HashSet<NPCAgent> _agents = new HashSet<NPCAgent>();

    public bool IsAvailable()
    {
        return _agents.Count < AgentLimit;
    }

    public bool IsAgentTarget(NPCAgent agent)
    {
        return _agents.Contains(agent);
    }

    /// <summary>
    /// Does not check AgentLimit. Adding an agent already held returns false and leaves the count
    /// unchanged.
    /// </summary>
    public bool AddAgent(NPCAgent agent)
    {
        return _agents.Add(agent);
    }

    public bool RemoveAgent(NPCAgent agent)
    {
        return _agents.Remove(agent);
    }

    public int GetAgentCount()
    {
        return _agents.Count;
    }
}

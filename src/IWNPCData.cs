/*
 * Holds an NPC's id, position and the ids of its linked targets, and converts these to and from a
 * flat integer list.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;


public class IWNPCData
{
    public int id;
    public int posx;
    public int posz;
    public int posy;
    public List<int> targets = new List<int>();

    /// <summary>
    /// The list is id, posx, posz and then the target ids. posy is left out, and the setter appends
    /// targets without clearing ones already present.
    /// </summary>
    public IList Data {
        get {
            List<int> l = new List<int>{ id, posx, posz};
            l.AddRange(targets);
            return l;
        }
        set {
            id = Convert.ToInt32(value[0]);
            posx = Convert.ToInt32(value[1]);
            posz = Convert.ToInt32(value[2]);
            for(int i=3; i<value.Count; ++i) {
                targets.Add(Convert.ToInt32(value[i]));
            }
        }
    }

    public IWNPCData()
    {

    }
    public IWNPCData(int id)
    {
        this.id = id;
    }
}

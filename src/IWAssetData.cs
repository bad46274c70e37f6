/*
 * Flattens an asset record of integer fields plus an optional custom value into a list, and
 * rebuilds the record from such a list. The getter always writes five integers. It adds three more
 * only when any of pos2, rot1 or rot2 is nonzero, then custom last when non-null, giving 5, 6, 8
 * or 9 entries. The setter tells these shapes apart by length.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class IWAssetData
{
    public int idx = 0;
    public int prefabid = 0;
    public int pos0 = 0;
    public int pos1 = 0;
    public int rot = 0;
    public int pos2 = 0;
    public int rot1 = 0;
    public int rot2 = 0;
    public object custom = null;

    public IList Data
    {
        get
        {
            List<object> data = new List<object>();
            data.Add(idx);
            data.Add(prefabid);
            data.Add(pos0);
            data.Add(pos1);
            data.Add(rot);
            // When all three are zero they are left out, which is why the setter treats a count
            // below 8 as lacking them.
            if (pos2 != 0 || rot1 != 0 || rot2 != 0)
            {
                data.Add(pos2);
                data.Add(rot1);
                data.Add(rot2);
            }
            if (custom != null)
            {
                data.Add(custom);
            }
            return data;
        }
        set
        {
            idx = Convert.ToInt32(value[0]);
            prefabid = Convert.ToInt32(value[1]);
            pos0 = Convert.ToInt32(value[2]);
            pos1 = Convert.ToInt32(value[3]);
            rot = Convert.ToInt32(value[4]);
            // A count of 6 or 7 means custom sits at index 5; for example, zero pos2, rot1 and
            // rot2 with custom set gives [idx, prefabid, pos0, pos1, rot, custom], count 6. Fields
            // absent from the list keep their current values.
            if (value.Count >= 8)
            {
                pos2 = Convert.ToInt32(value[5]);
                rot1 = Convert.ToInt32(value[6]);
                rot2 = Convert.ToInt32(value[7]);
            }
            if (value.Count > 8)
            {
                custom = value[8];
            }
            else if (value.Count > 5 && value.Count < 8)
            {
                custom = value[5];
            }
        }
    }

    public IWAssetData()
    {
    }

    public IWAssetData(IWAssetData iwad)
    {
        idx = iwad.idx;
        prefabid = iwad.prefabid;
        pos0 = iwad.pos0;
        pos1 = iwad.pos1;
        rot = iwad.rot;
        pos2 = iwad.pos2;
        rot1 = iwad.rot1;
        rot2 = iwad.rot2;
        custom = iwad.custom;
    }

    /// <summary>
    /// custom is not compared, so two records that differ only in custom are equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        IWAssetData iwad = obj as IWAssetData;
        if (iwad == null)
        {
            return false;
        }
        return idx == iwad.idx &&
                prefabid == iwad.prefabid &&
                pos0 == iwad.pos0 &&
                pos1 == iwad.pos1 &&
                rot == iwad.rot &&
                pos2 == iwad.pos2 &&
                rot1 == iwad.rot1 &&
                rot2 == iwad.rot2;
    }
}

// Stand-in for the NGUI UI library (UIGrid): lays its children out in rows or columns of fixed-size cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// Cells per row (or column when vertical); 0 puts all of them on one line.
	/// </summary>
	public int maxPerLine = 0;
	public bool hideInactive = false;

	/// <summary>
	/// The children in order, leaving out inactive ones when hideInactive is set.
	/// </summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf)
			{
				list.Add(child);
			}
		}
		return list;
	}

	/// <summary>
	/// Places the children from the top left: rightwards then down when horizontal, downwards then
	/// right when vertical.
	/// </summary>
	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform child in GetChildList())
		{
			Vector3 pos = child.localPosition;
			child.localPosition = arrangement == Arrangement.Horizontal ?
				new Vector3(cellWidth * x, -cellHeight * y, pos.z) :
				new Vector3(cellWidth * y, -cellHeight * x, pos.z);
			x++;
			if (maxPerLine > 0 && x >= maxPerLine)
			{
				x = 0;
				y++;
			}
		}
	}
}

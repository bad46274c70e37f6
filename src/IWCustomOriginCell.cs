/*
 * A cell that reports an inspector-assigned transform as its origin.
 */
using UnityEngine;

public class IWCustomOriginCell : IWCell
{
	public Transform CellOrigin;

	protected override Transform Origin {
		get {
			return CellOrigin;
		}
	}
}

/*
 * A depot cell that shows turn arrows for entering and leaving the depot. Each Show method
 * compares the given direction with the configured right-turn direction: a match lights the right
 * arrow and anything else lights the left one. Arrows are cleared on enable, and unassigned arrow
 * objects are skipped.
 */
using UnityEngine;

public class IWDepotCell : IWCell
{
	public IWDirection TurnRightEntry;
	public IWDirection TurnRightExit;

	public GameObject EnterTurnRight;
	public GameObject EnterTurnLeft;
	public GameObject ExitTurnRight;
	public GameObject ExitTurnLeft;

	/// <summary>
	/// The Show methods only switch arrows on, so call this first to clear an earlier choice.
	/// </summary>
	public void ResetDirectionArrows() {
		if(this.EnterTurnLeft) {
			this.EnterTurnLeft.SetActive(false);
		}
		if(this.EnterTurnRight) {
			this.EnterTurnRight.SetActive(false);
		}
		if(this.ExitTurnLeft) {
			this.ExitTurnLeft.SetActive(false);
		}
		if(this.ExitTurnRight) {
			this.ExitTurnRight.SetActive(false);
		}
	}

	public void ShowDepotEntryDirection(IWDirection entry) {
		if(this.TurnRightEntry == entry) {
			if(this.EnterTurnRight) {
				this.EnterTurnRight.SetActive(true);
			}
		} else {
			if(this.EnterTurnLeft) {
				this.EnterTurnLeft.SetActive(true);
			}
		}
	}

	public void ShowDepotExitDirection(IWDirection exit) {
		if(this.TurnRightExit == exit) {
			if(this.ExitTurnRight) {
				this.ExitTurnRight.SetActive(true);
			}
		} else {
			if(this.ExitTurnLeft) {
				this.ExitTurnLeft.SetActive(true);
			}
		}
	}

	void OnEnable() {
		this.ResetDirectionArrows();
	}
}

/// <summary>
/// Graphics quality chosen in the options; saved as an int and used as the index of the option
/// toggles. The first value is a new player's: high, lowered on a low-memory device's first start
/// (MenuGameManager) or when frames are slow (GameManager).
/// </summary>
public enum Quality
{
	eHigh,
	eMedium,
	eLow
}

/// <summary>
/// Graphics quality chosen in the options; saved as an int and used as the index of the option
/// toggles.
/// </summary>
public enum Quality
{
	eLow,
	eMedium,
	eHigh
}

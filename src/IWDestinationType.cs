/// <summary>
/// Kind of an IWDestination: 1 is a patient's door (the default), 3 the hospital or depot entry,
/// 4 a fuel station entry.
/// </summary>
public enum IWDestinationType
{
	IWDestination1,
	IWDestination2,
	IWDestination3,
	IWDestination4
}

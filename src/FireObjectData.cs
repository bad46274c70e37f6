/// <summary>
/// State of one fire case, the fire counterpart of PatientObjectData, as IWFire reads it when it is
/// initialized.
/// </summary>
public class FireObjectData
{
	/// <summary>
	/// The fire has burned out: its flames start at zero and stay out.
	/// </summary>
	public bool Burned;
	/// <summary>
	/// Index into IWFire.Lods of the fire's size.
	/// </summary>
	public int FireLod;
	/// <summary>
	/// Time the fire burns for, in seconds; 0 means inactive (no trigger, IWFire disabled).
	/// </summary>
	public int FireTime;
}

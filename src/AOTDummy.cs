/// <summary>
/// Holds one public static method, Dummy, whose body is empty.
/// </summary>
public class AOTDummy
{
	public static void Dummy()
	{
	}
}

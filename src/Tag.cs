using UnityEngine;

/// <summary>
/// Values attached to a UI object (a menu item, toggle or button) for its handlers: a number such
/// as an enum value or item id, a text such as the notification a toggle shows, and the shop item
/// the object stands for.
/// </summary>
public class Tag : MonoBehaviour
{
	public int IntValue;
	public string StringValue;
	public object ObjectValue;
}

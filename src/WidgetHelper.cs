/*
 * Holds object and widget lists and an arbitrary tag value.
 */
using UnityEngine;

public class WidgetHelper : MonoBehaviour {
	public GameObject[] Objects;
	public UIWidget[] Widgets;
	public object Tag;
}

/*
 * Fills three labels from a life-support item: its name, its percentage bonus, and the item it
 * requires, or clears them all.
 */
using UnityEngine;

public class LCDLifeSupport : MonoBehaviour {
	public UILabel Property1;

	public UILabel Property2;

	public UILabel Property3;

	public void Set(LifeSupportProperties p)
	{
		// A null or destroyed Unity object tests false here, so every label is cleared.
		if (p)
		{
			this.Property1.text = p.Name;
			this.Property2.text = "+" + p.LifeSupport.ToString() + "% 生命支持";
			if (p.DependsOn != null)
			{
				this.Property3.text = "需要 '" + p.DependsOn.Name + "'";
			}
			else
			{
				this.Property3.text = string.Empty;
			}
		}
		else
		{
			this.Property1.text = string.Empty;
			this.Property2.text = string.Empty;
			this.Property3.text = string.Empty;
		}
	}
}

/*
 * Shows an integer on a row of digit objects by swapping their materials, and can blink it.
 * Numbers[0] holds the ones digit and each later slot the next digit. For 42 on three slots, slot
 * 0 shows 2, slot 1 shows 4 and slot 2 shows NumberNone.
 */
using UnityEngine;
using System.Collections;

public class NumberDisplay : MonoBehaviour
{
	public GameObject[] Numbers;
	public Material[] NumberMaterials;
	public Material NumberNone;

	int _number;

	public int Number
	{
		get { return _number; }
		set 
		{ 
			// Setting the same value does not redraw; Start draws the initial value.
			if(_number != value)
			{
				_number = value;
				SetNumberMaterials(_number);
			}
		}
	}

	void Start()
	{
		SetNumberMaterials(_number);
	}

	void SetNumberMaterials(int number)
	{
		// Zero and negative numbers blank every slot.
		if(number <= 0)
		{
			foreach(GameObject num in Numbers)
			{
				num.GetComponent<Renderer>().material = NumberNone;
			}
		}
		else
		{
			int rest = number;
			int counter = 0;
			for(int i = 0; i < Numbers.Length; i++)
			{
				int digit = rest % 10;

				if(rest == 0)
				{
					Numbers[counter++].GetComponent<Renderer>().material = NumberNone;
				}
				else
				{
					Numbers[counter++].GetComponent<Renderer>().material = NumberMaterials[digit];
				}

				// Digits beyond the last slot are dropped: 1234 on three slots shows 234.
				rest /= 10;
			}
		}
	}

	IEnumerator BlinkNumber(int number)
	{
		if(number == 0)
		{
			yield break;
		}

		if(this.GetComponent<AudioSource>() != null)
		{
			this.GetComponent<AudioSource>().Play();
		}

		// Five cycles of half a second blank and half a second shown. Any change to Number ends
		// the loop early, and the last line shows the current value.
		for(int i = 0; i < 5; i++)
		{
			yield return new WaitForSeconds(0.5f);
			SetNumberMaterials(0);

			if(number != _number)
			{
				// cancle when another change has been made
				break;
			}

			yield return new WaitForSeconds(0.5f);
			if(number != _number)
			{
				// cancle when another change has been made
				break;
			}

			SetNumberMaterials(number);
		}

		SetNumberMaterials(_number);
	}

	public void Blink()
	{
		StartCoroutine(BlinkNumber(_number));
	}
}

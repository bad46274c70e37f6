// Stand-in for TextMesh Pro (TMPro.TMP_Text): a text component's text kept as data, optionally printed when it changes.
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		/// <summary>
		/// When on, every text prints "[path] text" whenever it changes, so a run shows what the
		/// screen says.
		/// </summary>
		public static bool PrintChanges = false;

		private string _text = "";

		public string text
		{
			get { return _text; }
			set
			{
				string newText = value ?? "";
				if (newText == _text)
				{
					return;
				}
				_text = newText;
				if (PrintChanges)
				{
					string path = transform.name;
					for (Transform p = transform.parent; p != null; p = p.parent)
					{
						path = p.name + "/" + path;
					}
					System.Console.WriteLine("[" + path + "] " + _text);
				}
			}
		}
	}
}

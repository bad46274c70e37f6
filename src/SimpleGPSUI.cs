using UnityEngine;

/// <summary>
/// GPS list: the patients that can be reached, plus the nearest fuel station and hospital. Choosing
/// one closes the list and lets IWGameManager set the route.
/// </summary>
public class SimpleGPSUI : MonoBehaviour
{
	public GameObject MenuItemPrefab;
	public UIGrid Grid;
	public UILabel NewItems;

	private static readonly string[] Categories = { string.Empty, "Simple", "Normal", "Difficult" };

	private bool _done;

	/// <summary>
	/// One item per patient, showing its category and route length (one cell is one kilometre).
	/// newItems counts the shop items that became available since the game started.
	/// </summary>
	public void Show(PatientObjectData[] patients, int newItems)
	{
		_done = false;
		// Shown first, so that the new items are active when their labels are looked up.
		gameObject.SetActive(true);

		// DestroyImmediate so the grid lays out only the new items.
		foreach (Transform child in Grid.GetChildList())
			DestroyImmediate(child.gameObject);

		foreach (PatientObjectData pod in patients)
		{
			GameObject item = NGUITools.AddChild(Grid.gameObject, MenuItemPrefab);
			item.GetComponentInChildren<UILabel>().text = Categories[pod.Category] + " - " + pod.LastGPSDistance.ToString() + "km";
			item.GetComponent<Tag>().ObjectValue = pod;
			item.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnPatient));
		}

		Grid.Reposition();

		NewItems.text = newItems.ToString();
		NewItems.gameObject.SetActive(newItems > 0);

		TweenAlpha tween = GetComponent<TweenAlpha>();
		// Drops a pending deactivate from an earlier Hide.
		tween.onFinished.Clear();
		tween.value = 0;
		tween.PlayForward();

		UIHelper.Instance.AddAll(transform);
	}

	// Click of a patient item.
	public void OnPatient()
	{
		if (_done)
			return;

		PatientObjectData pod = UIButton.current.GetComponent<Tag>().ObjectValue as PatientObjectData;

		Hide();
		GetGameManager().OnNavigateToEmergency(pod);
	}

	public void OnFuelStation()
	{
		if (_done)
			return;

		Hide();
		GetGameManager().OnNavigateToFuel();
	}

	public void OnHospital()
	{
		if (_done)
			return;

		Hide();
		GetGameManager().OnNavigateToDepot();
	}

	public void OnCancel()
	{
		if (_done)
			return;

		Hide();
	}

	private IWGameManager GetGameManager()
	{
		return GameManager.Instance() as IWGameManager;
	}

	private void Hide()
	{
		_done = true;

		TweenAlpha tween = GetComponent<TweenAlpha>();
		tween.SetOnFinished(() => { gameObject.SetActive(false); });
		tween.PlayReverse();

		UIHelper.Instance.RemoveAll(transform);
	}
}

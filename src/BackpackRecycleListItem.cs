/*
 * Sets the name shown by a recycle list row through the Text component on its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackpackRecycleListItem : MonoBehaviour
{
	public BackpackRecycleListItem()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetName(string name)
	{
		base.gameObject.GetComponent<Text>().text = name;
	}
}

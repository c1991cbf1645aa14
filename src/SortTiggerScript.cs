/*
 * Switches between two copies of a sort bar: sortHead, and sort inside the scrolling content.
 * Contact with ActionBar or TopContent shows sortHead and hides sort. With no finger on the
 * screen, FixedUpdate decides by vertical distance to the action bar. Each switch copies the
 * horizontal scroll position from one bar to the other so both line up.
 */
using UnityEngine;
using UnityEngine.UI;

public class SortTiggerScript : MonoBehaviour
{
	public GameObject sortHead;

	public GameObject sort;

	public GameObject actionBar;

	public ScrollRect headScrollRect;

	public ScrollRect sortScrollRect;

	/// <summary>
	/// Limits the scroll copy in OnTriggerStay2D to the first stay event of a contact; an exit
	/// resets it.
	/// </summary>
	private bool isFrist = true;

	private void Start()
	{
	}

	private void FixedUpdate()
	{
		// While any finger is down, only the trigger events switch the bars.
		if (Input.touchCount <= 0)
		{
			// For example, an action bar 0.5 units above this object gives 0.5 < 0.65, so sortHead
			// shows and sort takes its position.
			if (actionBar.transform.position.y - base.gameObject.transform.position.y < 0.65f)
			{
				sortHead.SetActive(value: true);
				sortScrollRect.horizontalNormalizedPosition = headScrollRect.horizontalNormalizedPosition;
				sort.SetActive(value: false);
			}
			else
			{
				sortHead.SetActive(value: false);
				headScrollRect.horizontalNormalizedPosition = sortScrollRect.horizontalNormalizedPosition;
				sort.SetActive(value: true);
			}
		}
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.name == "ActionBar" || collision.name == "TopContent")
		{
			sortHead.SetActive(value: true);
			headScrollRect.horizontalNormalizedPosition = sortScrollRect.horizontalNormalizedPosition;
			sort.SetActive(value: false);
		}
	}

	private void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.name == "ActionBar" || collision.name == "TopContent")
		{
			sortHead.SetActive(value: true);
			if (isFrist)
			{
				isFrist = false;
				headScrollRect.horizontalNormalizedPosition = sortScrollRect.horizontalNormalizedPosition;
			}
			sort.SetActive(value: false);
		}
	}

	private void OnTriggerExit2D(Collider2D collision)
	{
		// Exits while this object is above the action bar are ignored, which leaves sortHead
		// showing.
		if (base.gameObject.transform.position.y > actionBar.transform.position.y)
		{
			return;
		}
		if (collision.name == "ActionBar" || collision.name == "TopContent")
		{
			isFrist = true;
			sortHead.SetActive(value: false);
			sortScrollRect.horizontalNormalizedPosition = headScrollRect.horizontalNormalizedPosition;
			sort.SetActive(value: true);
		}
	}
}

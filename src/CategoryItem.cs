/*
 * Shows a category's name with a dot colored by colorType; setting last hides the separator line.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class CategoryItem : MonoBehaviour
{
	private Category _category;

	public Text textName;

	public GameObject line;

	public Image imageDot;

	public Category category
	{
		set
		{
			if (value != null)
			{
				_category = value;
				UpdateContent();
			}
		}
	}

	public bool last
	{
		set
		{
			line.SetActive(!value);
		}
	}

	private void Start()
	{
	}

	private void UpdateContent()
	{
		textName.text = _category.name;
		// colorType 0 gives red, 1 green and 2 violet. Any other value keeps the dot's previous
		// color, which on a reused item comes from its earlier category.
		switch (_category.colorType)
		{
		case 0:
			imageDot.color = new Color(227f / 255f, 105f / 255f, 105f / 255f);
			break;
		case 1:
			imageDot.color = new Color(50f / 255f, 133f / 255f, 0f);
			break;
		case 2:
			imageDot.color = new Color(119f / 255f, 105f / 255f, 227f / 255f);
			break;
		}
	}
}

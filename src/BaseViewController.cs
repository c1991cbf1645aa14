/*
 * Holds the bar images and alternate bar sprites that the screens share.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseViewController : MonoBehaviour
{
    public Image imageTopBar;
    public Image imageBottomBar;

    /// <summary>
    /// Nothing here applies these sprites to the bar images, so subclasses must assign them.
    /// </summary>
    public Sprite spriteTopBarX;
    public Sprite spriteBottomBarX;
    // Start is called before the first frame update
    protected virtual void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

/*
 * A button that tints every Image beneath it with the button's pressed and normal colors, not just
 * its target graphic. Start collects the Images once, so Images added later are not tinted. A
 * press sets them all to pressedColor and a release sets normalColor. While the pointer is held,
 * leaving the button shows normal and coming back shows pressed again.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class ButtonColorTintGroup : Button, IPointerUpHandler, IPointerDownHandler
{
    List<Image> listImage = new List<Image>();
    bool isPressed;

    protected override void Start()
    {
        base.Start();
        // GetComponentsInChildren includes this object's own Image and skips inactive children.
        Image[] listImg = transform.GetComponentsInChildren<Image>();
        foreach (Image img in listImg)
        {
            listImage.Add(img);
        }
    }

    /// <summary>
    /// 按下時變更顏色
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        isPressed = true;
        UpdateChild(false);
    }

    /// <summary>
    /// 放開後變更顏色
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        isPressed = false;
        UpdateChild(true);
    }

    /// <summary>
    /// 進入按鈕範圍時變更顏色
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (isPressed)
        {
            UpdateChild(false);
        }
    }

    /// <summary>
    /// 離開按鈕範圍時變更顏色
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (isPressed)
        {
            UpdateChild(true);
        }
    }

    /// <summary>
    /// 更新子物件
    /// </summary>
    /// <param name="normal"></param>
    private void UpdateChild(bool normal)
    {
        foreach (Image img in listImage)
        {
            // The colors are assigned outright and replace whatever color each Image had before.
            img.color = normal ? colors.normalColor : colors.pressedColor;
        }
    }
}

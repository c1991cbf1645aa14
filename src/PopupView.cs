/*
 * Base for popup dialogs. It binds the canvas to the main camera and forwards button clicks to an
 * optional onButtonClick delegate. It finds the title and message Text children by path when they
 * are first set. It closes either at once by destroying the GameObject or by firing the animator's
 * Close trigger, and it listens to a global close-popup event from Awake until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Canvas))]
public class PopupView : MonoBehaviour
{
    Canvas _canvas;
    public CanvasGroup canvasGroup;

	public Text textTitle;

	public string title{
		set {
			if (textTitle == null) {
				// When no Text was assigned, it is found by a fixed child path; if the prefab
				// lacks that path the lookup returns null and the setter throws.
				textTitle = transform.Find ("PopupDialog/ImageTop/TextTitle").GetComponent<Text> ();
			}

			textTitle.text = value;
		}
	}

	public Text textMessage;

	public string message{
		set {
			if (textMessage == null) {
				textMessage = transform.Find ("PopupDialog/ImageContent/ImageMessageBg/TextMessage").GetComponent<Text> ();
			}

			textMessage.text = value;
		}
	}

    public Animator animator;

    public Button buttonDimBg;

    public System.Action<PopupView, Button> onButtonClick;

    protected virtual void Awake()
    {
        if (_canvas == null)
        {
            _canvas = GetComponent<Canvas>();
        }
        _canvas.worldCamera = Camera.main;

        // Subscribed for the object's whole life and removed in OnDestroy, so the close event
        // never reaches a destroyed popup.
        SimpleBroadcastEvent.eventClosePopup += ReceiveClosePopup;
    }

    virtual protected void Start()
    {
        
    }

    virtual protected void Update()
    {
        
    }

    virtual protected void OnDestroy()
    {
        SimpleBroadcastEvent.eventClosePopup -= ReceiveClosePopup;
    }

    public virtual void OnButtonClickWithClose(Button button)
    {
        if (buttonDimBg != null && button.name == buttonDimBg.name)
        {
            // Disabling the dimmed background stops a second tap while the close animation plays.
            buttonDimBg.interactable = false;
        }

        OnButtonClick(button);
        animator.SetTrigger("Close");
    }

    public virtual void OnButtonClick(Button button)
    {
		if (onButtonClick != null)
		{
			onButtonClick(this, button);
		}
    }

    public virtual void OnAnimationStart()
    {
        canvasGroup.interactable = false;
    }

    public virtual void OnAnimationEnd()
    {
        canvasGroup.interactable = true;
    }

    public virtual void Close()
    {
        Destroy(gameObject);
    }

    void ReceiveClosePopup(bool instantClose)
    {
        if (instantClose)
        {
            Close();
        }
        else
        {
            animator.SetTrigger("Close");
        }
    }
}

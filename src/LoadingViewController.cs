/*
 * Drives a loading overlay. Writing the state property selects the transition: it slides the raw
 * image away, shows the room transition animator, or hides the image and plays the room-end clip.
 * isAnimating is set both by the slide sequence and by animation events passed through
 * AnimationCallback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LoadingViewController : MonoBehaviour
{
    private Texture2D _texture;

    public RawImage rawImage;
    public Image dimBg;
    public Animator transitionAnimator;
    public AnimationCallback transitionAnimationCallback;

    /// <summary>
    /// Other code can read this flag to tell whether a transition is still running.
    /// </summary>
    [HideInInspector]
    public bool isAnimating = false;

    /// <summary>
    /// Write-only. Setting a texture also shows the dim background.
    /// </summary>
    public Texture2D texture
    {
        set
        {
            _texture = value;
            UpdateContent();
        }
    }

    public LoadingState state
    {
        set
        {
            switch (value)
            {
                case LoadingState.LoadNormalStart:
                    StartRawImageTransition();
                    break;
                case LoadingState.LoadRoomStart:
                    transitionAnimator.gameObject.SetActive(true);
                    break;
                case LoadingState.LoadRoomEnd:
                    rawImage.gameObject.SetActive(false);
                    transitionAnimator.Play("RoomTransitionEnd");
                    break;
                default:
                    break;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Must be hooked up before any animation event fires, or isAnimating will not follow the
        // room transition.
        transitionAnimationCallback.eventCallback = OnAnimationCallback;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void UpdateContent()
    {
        rawImage.texture = _texture;
        dimBg.gameObject.SetActive(true);
    }

    void StartRawImageTransition()
    {
        Sequence sequence = DOTween.Sequence();
        // The image moves to local x = -width, e.g. from x = 0 to -1080 for a 1080-wide image,
        // over 1 second. SetEase is called on the sequence, so the OutBack ease applies to the
        // sequence as a whole.
        sequence.AppendCallback(delegate () { isAnimating = true; })
            .Append(rawImage.rectTransform.DOLocalMoveX(-rawImage.rectTransform.rect.width, 1))
            .SetEase(Ease.OutBack)
            .AppendCallback(delegate () { isAnimating = false; });
    }

    public void OnAnimationCallback(string param, GameObject gameObject)
    {
        // The "start" and "end" strings come from AnimationCallback events; any other value leaves
        // the flag unchanged.
        if (param == "start")
        {
            isAnimating = true;
        }
        else if (param == "end")
        {
            isAnimating = false;
        }
    }
}

/*
 * Turns presses and drags on a UI knob into joystick readings, and a tap on the claw button into a
 * separate grab signal. Pointer and drag handlers convert the screen point into the local space of
 * the knob's parent and clamp it to the knob's radius. From that point they derive an angle, a
 * strength from 0 to 1 and one of eight compass directions. While a direction is held, FixedUpdate
 * repeats onJoyStickUpdate every fireRate seconds, and a release recenters the knob and clears the
 * direction. The claw button sends one update with strength 0 and an alternating Left/Right
 * direction, between activation and deactivation callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UniJoyStick : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    ///<summary>
    /// Enable Fllow Touch Position
    ///</summary>
    public bool isFllowTouch = false;
    /// <summary>
    /// Start overwrites this with half the knob's width, so any Inspector value is replaced; for
    /// example, a knob 120 wide gives 60.
    /// </summary>
    public double moveAreaRadius;
    /// <summary>
    /// Minimum seconds between repeated updates; nextFire holds the Time.time after which the next
    /// update may be sent.
    /// </summary>
    private float fireRate = 0.2f;
    private float nextFire = 0f;
    private Vector2 currentPoint = Vector2.zero;
    /// <summary>
    /// None stops the repeats in FixedUpdate; every release, reset and grab returns the direction
    /// to None.
    /// </summary>
    private EMUniJoyStickDirection direction = EMUniJoyStickDirection.EMUniJoyStickDirectionNone;
    /// <summary>
    /// Starts at Right, so the first grab sends Left; each grab then flips it.
    /// </summary>
    private EMUniJoyStickDirection previousDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionRight;


    /// <summary>
    /// Set on press so that moves and releases without a prior press are ignored, and so that
    /// release handling runs only once when both OnPointerUp and OnEndDrag arrive.
    /// </summary>
    private bool isTouched = false;
    /// <summary>
    /// The knob's rest position, read in Start; OnEnable runs before Start, so the first reset
    /// places the knob at zero.
    /// </summary>
    private Vector2 ballCenterPos = Vector2.zero;
    /// <summary>
    /// power is the clamped distance divided by the radius (0 to 1); radian is the Atan2 angle from
    /// -π to π, where 0 points right and positive values point up.
    /// </summary>
    private float power = 0f;
    private float radian = 0f;

    public Image ball;
    public Image fingClaw;

    private void Start()
    {
        this.ballCenterPos = this.ball.rectTransform.localPosition;
        this.moveAreaRadius = this.ball.rectTransform.sizeDelta.x * 0.5;
        // Grab taps go straight to Fing and never pass through the drag handlers.
        this.fingClaw.GetComponent<Button>().onClick.AddListener(Fing);

    }
    private void FixedUpdate()
    {
        // nextFire keeps the time of the last send plus fireRate, so a new press within 0.2 s of
        // the previous update waits out that interval before its first update.
        if (Time.time > nextFire  &&  direction != EMUniJoyStickDirection.EMUniJoyStickDirectionNone)
        {
            this.nextFire = Time.time + fireRate;
            this.JoyStickMoved(); 
        }
    }

    /// <summary>
    /// Called on press or grab start, on release or grab end, and with radian, power and direction
    /// for each update.
    /// </summary>
    public Action<UniJoyStick> onJoyStickActivated;
    public Action<UniJoyStick> onJoyStickDeactivated;
    public Action<float, float, EMUniJoyStickDirection> onJoyStickUpdate;

    private void JoyStickActivated()
    {
        if (onJoyStickActivated != null)
        {
            onJoyStickActivated(this); 
        }
    }

    private void JoyStickDeactivated()
    {
        if (onJoyStickDeactivated != null)
        {
            onJoyStickDeactivated(this);
        }
    }


    private void JoyStickMoved()
    {
        if (onJoyStickUpdate != null)
        {
            Debug.Log("gum dou in jor");
            onJoyStickUpdate(this.radian, this.power, direction);
        }
    }

    private void Fing()
    {
        this.JoyStickActivated();

        // Drag updates only go out at power 0.3 or more, because weaker drags give None, so an
        // update with power 0 and radian 1 can only come from here.
        power = 0;
        radian = 1;
        // Both calls read the same previousDirection and get its opposite; for example, Right sets
        // direction to Left and stores Left, so the next grab sends Right.
        this.direction = GetNextDirection(); 
        previousDirection = GetNextDirection();
        // This is sent directly rather than through FixedUpdate. ResetFing then clears the
        // direction, which also stops the repeats of any drag in progress until the knob moves
        // again.
        onJoyStickUpdate(this.radian, this.power, direction);
        ResetFing();
    }

    private void ResetFing()
    {
        this.JoyStickDeactivated();

        power = 0;
        radian = 0;
        this.direction = EMUniJoyStickDirection.EMUniJoyStickDirectionNone;

    }


    /// <summary>
    /// Flips between Left and Right and gives None for anything else; only Fing writes
    /// previousDirection, always with Left or Right, so the toggle keeps alternating.
    /// </summary>
    private EMUniJoyStickDirection GetNextDirection()
    {
        EMUniJoyStickDirection result = EMUniJoyStickDirection.EMUniJoyStickDirectionNone;
         
        if (previousDirection == EMUniJoyStickDirection.EMUniJoyStickDirectionRight)
        {
            result = EMUniJoyStickDirection.EMUniJoyStickDirectionLeft;
        }
        else if (previousDirection == EMUniJoyStickDirection.EMUniJoyStickDirectionLeft)
        {
            result = EMUniJoyStickDirection.EMUniJoyStickDirectionRight;
        }
        else
        {
            result = EMUniJoyStickDirection.EMUniJoyStickDirectionNone;
        }

        return result;
    }

    /////<summary>
    ///// reset JoyStick when game object is enable
    ///// 
    /////</summary>
    private void OnEnable()
    {
        ResetTexturePosition(Vector2.zero);
    }

    /////<summary>
    ///// reset JoyStick when game object is disable
    ///// 
    /////</summary>
    private void OnDisable()
    {
        ResetTexturePosition(Vector2.zero);
    }


    /////<summary>
    /////reset Ball Position
    /////</summary>
    private void ResetTexturePosition(Vector2 touchPosition)
    {
        power = 0f;
        radian = 0f;
        direction = EMUniJoyStickDirection.EMUniJoyStickDirectionNone;

        //反回中心點
        ball.rectTransform.anchoredPosition = this.ballCenterPos;
    }

    /////<summary>
    /////update Ball Position
    /////</summary>
    private void UpdateTouchPoint(Vector2 touchPoint)
    {
        // Clamps to the circle, with the radius truncated to an int; with radius 60, a point at
        // (80, 0) becomes (60, 0).
        if (touchPoint.magnitude > moveAreaRadius)
        {
            touchPoint = touchPoint.normalized * (int)moveAreaRadius;
        }

        ball.rectTransform.anchoredPosition = touchPoint;

        // Example with the rest position at the origin and radius 60: a point at (30, 30) gives
        // radian ≈ 0.785 and power ≈ 0.707, which the sector test maps to UpRight.
        radian = Mathf.Atan2(touchPoint.y - ballCenterPos.y, touchPoint.x - ballCenterPos.x);
        power = touchPoint.magnitude / (int)moveAreaRadius;
        this.direction = JoyStickDirectionProssesor(radian, power);
        Debug.Log("UpdateTouchPoint radian:" + radian + " , power:" + power + ", direction:" + this.direction + " ");
    }


    private Vector2 JoyStickScreenPoint2LocationPointInRectangle(PointerEventData eventData)
    {
        Vector2 touchLocation = Vector3.zero;
        // Converts the pointer's screen position into a point in the local space of the knob's
        // parent rectangle, using the camera that registered the press.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(ball.transform.parent as RectTransform, eventData.position, eventData.pressEventCamera, out touchLocation);
        return touchLocation;
    }


    /// <summary>
    /// Splits the circle into eight 45° sectors by the absolute angle. Below 0.39 rad (about 22.5°)
    /// is Right and above 2.74 is Left; 1.17 to 1.96 is Up or Down depending on the sign, and the
    /// bands between are diagonals. Power under 0.3 is a dead zone that returns None.
    /// </summary>
    private EMUniJoyStickDirection JoyStickDirectionProssesor(float angle, float strength)
    {
        EMUniJoyStickDirection currentDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionNone;

        if (strength < 0.3)
        {
            return currentDirection;
        }

        float absAngle = Mathf.Abs(angle);
        if (absAngle < 0.39)
        {
            currentDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionRight;
        }
        else if (absAngle > 2.74)
        {
            currentDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionLeft;
        }
        else if (absAngle > 1.17 && absAngle < 1.96)
        {
            if (angle > 0)
            {
                currentDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionUp;
            }
            else
            {
                currentDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionDown;
            }
        }
        else if (absAngle >= 1.96 && absAngle <= 2.74)
        {
            if (angle > 0)
            {
                currentDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionUpLeft;
            }
            else
            {
                currentDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionDownLeft;
            }
        }
        else if (absAngle >= 0.39 && absAngle <= 1.17)
        {
            if (angle > 0)
            {
                currentDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionUpRight;
            }
            else
            {
                currentDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionDownRight;
            }
        }

        // Abs never returns a negative value, so this only catches an angle of exactly 0, a point
        // straight right of the rest position, and turns Right into None there.
        if (absAngle <= 0)
        {
            currentDirection = EMUniJoyStickDirection.EMUniJoyStickDirectionNone;
        }

        return currentDirection;
    }

    /////<summary>
    /////连接按下处理
    /////</summary>
    private bool OnTouchBegan(Vector2 touchPosition)
    {
        this.isTouched = true;
        UpdateTouchPoint(touchPosition);
        // OnPointerDown and OnBeginDrag both come here, so a press that turns into a drag raises
        // onJoyStickActivated twice.
        JoyStickActivated();
        return true;
    }

    /////<summary>
    /////结束按下处理
    /////</summary>

    private void OnTouchEnded(Vector2 touchPosition)
    {
        if (this.isTouched)
        {
            this.isTouched = false;
            this.JoyStickDeactivated();
            this.ResetTexturePosition(touchPosition);
        }
    }

    /////<summary>
    /////按下移动处理
    /////</summary>
    private void OnTouchMoved(Vector2 touchPosition)
    {
        if (this.isTouched)
        {
            UpdateTouchPoint(touchPosition);
        }
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 localPosition = JoyStickScreenPoint2LocationPointInRectangle(eventData);
        OnTouchBegan(localPosition);
    }

    /////<summary>
    ///// 这个才是运动过程
    ///// 
    /////</summary>
    public void OnDrag(PointerEventData eventData)
    {
        Vector2 localPosition = JoyStickScreenPoint2LocationPointInRectangle(eventData);
        OnTouchMoved(localPosition); 
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Vector2 localPosition = JoyStickScreenPoint2LocationPointInRectangle(eventData);
        OnTouchEnded(localPosition);
    }

    public void OnPointerDown(PointerEventData eventData)
    {

        Vector3 worldPoint = Vector3.zero;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(ball.transform.parent as RectTransform, eventData.position, eventData.pressEventCamera, out worldPoint);
        // With isFllowTouch on, the joystick's own transform moves to the pressed world point,
        // keeping its z, before the local touch point is read.
        if (isFllowTouch)
            transform.position = new Vector3(worldPoint.x, worldPoint.y, transform.position.z);

        Vector2 localPosition = JoyStickScreenPoint2LocationPointInRectangle(eventData);
        OnTouchBegan(localPosition);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Vector2 localPosition = JoyStickScreenPoint2LocationPointInRectangle(eventData);
        OnTouchEnded(localPosition);
    }
}

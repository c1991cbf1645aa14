/// <summary>
/// The joystick's direction. The room casts it to EMLiveGameControl, so the first eight follow
/// that order; None comes after them.
/// </summary>
public enum EMUniJoyStickDirection
{
    EMUniJoyStickDirectionUp,
    EMUniJoyStickDirectionDown,
    EMUniJoyStickDirectionLeft,
    EMUniJoyStickDirectionRight,
    EMUniJoyStickDirectionUpLeft,
    EMUniJoyStickDirectionUpRight,
    EMUniJoyStickDirectionDownLeft,
    EMUniJoyStickDirectionDownRight,
    EMUniJoyStickDirectionNone,
}

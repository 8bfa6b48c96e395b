using UnityEngine;

/// <summary>
/// Reads menu and movement input from a player's device as one value in [-1, 1].
/// </summary>
public static class InputUtilities
{
    private const float DeadZone = 0.1f;

    /// <summary>
    /// Menu navigation: positive is right, or down the list for vertical menus (the next item).
    /// The d-pad/keys win over the stick; aUseMouseWheel lets the wheel step vertical menus.
    /// </summary>
    public static float GetMenuInput(MENU_DIRECTION aDirection, NetPlayer aDevice, bool aUseMouseWheel = true)
    {
        if (aDevice == null)
            return 0f;
        float value;
        if (aDirection == MENU_DIRECTION.horizontal)
        {
            value = Buttons(aDevice, "mRight", "mLeft");
            if (value == 0f)
                value = aDevice.GetAxis("mHorizontalLeft");
        }
        else
        {
            value = Buttons(aDevice, "mDown", "mUp");
            if (value == 0f)
                value = -aDevice.GetAxis("mVerticalLeft");
            if (value == 0f && aUseMouseWheel)
                value = -aDevice.GetAxis("mMouseWheel");
        }
        return Mathf.Abs(value) < DeadZone ? 0f : Mathf.Clamp(value, -1f, 1f);
    }

    /// <summary>Movement: keys for keyboard players, the move stick otherwise; up and right positive.</summary>
    public static float GetMovementInput(NetPlayer aDevice, bool aHorizontal = true)
    {
        if (aDevice == null)
            return 0f;
        if (aDevice.hasMouse)
            return aHorizontal ? Buttons(aDevice, "Right Horizontal", "Left Horizontal") : Buttons(aDevice, "Up Vertical", "Down Vertical");
        return Mathf.Clamp(aDevice.GetAxis(aHorizontal ? "Move Horizontal" : "Move Vertical"), -1f, 1f);
    }

    private static float Buttons(NetPlayer aDevice, string aPositive, string aNegative)
    {
        return (aDevice.GetButton(aPositive) ? 1f : 0f) - (aDevice.GetButton(aNegative) ? 1f : 0f);
    }
}

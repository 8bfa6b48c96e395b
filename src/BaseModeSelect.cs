using UnityEngine;

/// <summary>
/// Base Select mode for equipment, tools, gear and goo select states
/// </summary>
public abstract class BaseModeSelect : State
{
    #region State Interface
    /// <summary>
    /// Display the panel
    /// </summary>
    public virtual void Display()
    {}
    /// <summary>
    /// Signal as being ready to begin the game
    /// </summary>
    public virtual void Ready()
    {}
    /// <summary>
    /// Signal as being unready to begin the game
    /// </summary>
    public virtual void Unready()
    {}
    /// <summary>
    /// Every select mode has to decide for itself how mouse input is turned on or off.
    /// </summary>
    public abstract void EnableMouseInput(bool aEnable);
    #endregion
}

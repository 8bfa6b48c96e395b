using UnityEngine;
using System.Linq;

/// <summary>
/// Specialized levels can have their own unique modifiers providing new settings and configurations for difficulty or gameplay.
/// When a level is initialized, it loads its required modifier from the scene through this base class.
/// </summary>
public class LevelModifier : MonoBehaviour {

    /// <summary>
    /// The text for this modifier. Subclasses override Initialize and Cleanup, and whatever
    /// Initialize changes, Cleanup should undo.
    /// </summary>
    [SerializeField]
    private string displayText;

    public string DisplayText { get { return displayText; } }

    /// <summary>
    /// The default Initialize method is called when the level is first loaded.
    /// </summary>
    public virtual void Initialize()
    {

    }

    /// <summary>
    /// The default Cleanup method is called when exiting the level.
    /// </summary>
    public virtual void Cleanup()
    {

    }
}

/*
 * Holds one relic's serialized data: its identifiers, goo value, beam-out material and color, the
 * stat it affects with scope and bonus type, and a UI text and icon. Everything is read-only
 * through properties. The only behavior runs at Start, which fills the UI text from a localization
 * lookup.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class RelicData : MonoBehaviour
{
    // All data needed to add a relic and its effects to the game.
    #region Private Variables
    [SerializeField] private string relicId;
    [SerializeField] private string codexId;

    [SerializeField] private string description;

    // Relic Value
    [SerializeField] private int gooValue;

    // Relic Beam
    [SerializeField] [Header("Beam")]
    private Material beamOutMaterial;
    [SerializeField] private Color beamOutColor;

    // Relic Stats
    [SerializeField] [Header("Stats")]
    private STAT_SCOPE statScope;
    [SerializeField] private PlayerStats.StatType relicStat;
    [SerializeField] private BONUS_TYPE bonusType;

    // Relic UI
    [SerializeField] [Header("UI")]
    private Text uiText;
    [SerializeField] private Sprite icon;
    #endregion

    #region API Functions
    public string RelicID
    {
        get { return relicId; }
    }

    public string CodexID
    {
        get { return codexId; }
    }

    public int GooValue { get { return gooValue; } }

    public Material BeamOutMaterial { get { return beamOutMaterial; } }
    public Color BeamOutColor { get { return beamOutColor; } }

    public STAT_SCOPE StatScope { get { return statScope; } }
    public PlayerStats.StatType RelicStat { get { return relicStat; } }
    public BONUS_TYPE BonusType { get { return bonusType; } }

    public Text UIText { get { return uiText; } }

    public Sprite Icon { get { return icon; } }
    #endregion

    private void Start()
    {
        // description is a key passed to LanguageManager, not display text. uiText must be
        // assigned, or this line fails at Start.
        uiText.text = LanguageManager.Instance.GetTextValue(description);
    }
}

/*
 * Fills one player's evaluation card. Initialize sets the name header and background color from
 * the PlayerDescription, and UpdateDisplay writes kills, deaths and total goo from the player's
 * components.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class EvaluationPlayerUIController : EvaluationIndividualBaseUI
{
    [SerializeField]
    private Image background;
    [SerializeField]
    private Text headerTextField;
    [SerializeField]
    private Text killsTextField;
    [SerializeField]
    private Text deathsTextField;
    [SerializeField]
    private Text gooTextField;

    private PlayerDescription playerDescription;

    public override void Initialize(StatsManager aStatsManager, PlayerDescription aPlayerDescription = null)
    {
        base.Initialize(aStatsManager, aPlayerDescription);

        // aPlayerDescription must be non-null here, because its number, profile and palette are
        // read directly.
        playerDescription = aPlayerDescription;
        // Online, the header uses the alias from draterex.Slot for this player number; offline,
        // challenge mode shows the Steam persona name and other modes show the profile name.
        if (draterex.Status.isOnline) {
            // multiplayer
            headerTextField.text = draterex.Slot.getAlias(playerDescription.playerNumber);
        } else {
            // not multiplayer
            headerTextField.text = Singleton<GameInfoManager>.Instance.IsChallengeMode ? Steamworks.SteamFriends.GetPersonaName() : playerDescription.Profile.name;
        }
        
        background.color = playerDescription.palette.primaryColor;

    }

    public override void UpdateDisplay()
    {
        // Returns without changes before Initialize has set a description, or while that
        // description has no player object.
        if (playerDescription == null || playerDescription.Player == null)
        {
            return;
        }

        var stats = playerDescription.Player.GetComponent<PlayerStats>();
        var gooManager = playerDescription.PlayerSharedData.GooManager;

        killsTextField.text = string.Format("Kills: {0}", stats.TotalKills);
        deathsTextField.text = string.Format("Deaths: {0}", stats.TotalDeaths);
        gooTextField.text = string.Format("Goo: {0}", gooManager.GetTotalGoo);
    }
}

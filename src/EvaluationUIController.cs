/*
 * Coordinates the end-of-mission evaluation screen. It owns the header, the per-player cards and
 * the memorial wall, fills each one when asked, and then hands control back to the EndOfMission
 * passed to Initialize. Initialize must run first, because it caches the Animator used by
 * DisplayUI and initializes the header with the level's StatsManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class EvaluationUIController : BaseUIController
{
    [SerializeField]
    private EvaluationHeaderUIController headerUI;
    [SerializeField]
    private EvaluationIndividualBaseUI[] playerUI;
    [SerializeField]
    private MemorialWallUI memorialWallUI;
    [SerializeField]
    private Image background;
    [SerializeField]
    private Sprite[] backgroundSprites;

    private Animator animator;
    private EndOfMission endOfMission;

    public Animator Animator { get { return animator; } }

    public void Initialize(EndOfMission aEndOfMission)
    {
        endOfMission = aEndOfMission;

        animator = GetComponent<Animator>();

        headerUI.Initialize(HiveManager.Instance.LevelSharedData.StatsManager);
    }

    public void InitializePlayerUI(PlayerDescription aPlayerDescription)
    {
        // Cards are indexed by player number, so playerUI needs an entry for every player number
        // in use.
        playerUI[aPlayerDescription.playerNumber].Initialize(HiveManager.Instance.LevelSharedData.StatsManager, aPlayerDescription);
    }

    public void DisplayTeam()
    {
        headerUI.UpdateDisplay();
        endOfMission.DisplayTeamEvaluation();
    }

    public void StartTotallingScore(float aTimeToTotal)
    {
        headerUI.StartTotallingScore(aTimeToTotal);
    }

    public void DisplayPlayers()
    {
        foreach (var ui in playerUI)
        {
            ui.UpdateDisplay();
        }

        endOfMission.DisplayPlayerEvaluations();
    }

    public void DisplayMemorialWall()
    {
        // Fifteen blank lines come before the heading and four after it, and then the names follow
        // one per line.
        var names = new StringBuilder("\n\n\n\n\n\n\n\n\n\n\n\n\n\n\nFallen Jumpers\n\n\n\n");

        // A null list leaves the wall with only the heading and the padding.
        if (HiveManager.Instance.LevelSharedData.StatsManager.JumpersLost != null)
        {
            foreach (var name in HiveManager.Instance.LevelSharedData.StatsManager.JumpersLost)
            {
                names.Append(name).Append("\n");
            }
        }

        //Puts blank spaces at the end so the end names are better readable at the end of the scrolling
        names.Append("\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n");

        memorialWallUI.Setup(names.ToString());
        endOfMission.DisplayMemorialWall();
    }

    public void ScrollMemorialWall()
    {
        memorialWallUI.ScrollNames();
    }

    public void UpdateBackground(char aRank) {
        // Rank 'P' picks the second sprite and every other rank the first, so at least two sprites
        // are required.
        background.sprite = aRank == 'P' ? backgroundSprites[1] : backgroundSprites[0];
    }

    public override bool DisplayUI
    {
        set
        {
            base.DisplayUI = value;
            // Sets the active state through the base setter, then fires Display for both showing
            // and hiding.
            animator.SetTrigger("Display");
        }
    }
}

/*
 * Runs the challenge step of the loadout screen. On enable it hides the mode-switch controls,
 * fills the challenge panel with localized text and turns input back on after a short delay. Each
 * frame it ties the countdown to player votes and routes the host's device input. That input opens
 * the leave menu or the leaderboards, or drives whichever dialog is open. A finished countdown
 * loads the Hive scene only if every player still has a vote in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SmartLocalization;

public class LoadoutChallenge : State {
  private LoadoutSharedData loadoutSharedData;
  
  private PlayerDescription host;
  
  public override List<string> SetupTransitionKeys() {
    List<string> transitionKeys = new List<string>();
    transitionKeys.Add("Local");
    return transitionKeys;
  }
  
  public override void Initialize() {
    base.Initialize();
    
    this.loadoutSharedData = this.GetComponent<LoadoutSharedData>();
  }
  
  public override void DoEnable() {
    base.DoEnable();
    
    // DoAction ignores all input until FinishEnable's 0.2 second wait has passed.
    this.canInput = false;
    PlayerVotingManager.Instance.ResetVoting();
    
    this.loadoutSharedData.LoadoutUI.ModeSwitchMenu.Container.SetActive(false);
    
    // The host is looked up once and kept across later enables. All menu input below is read from
    // this host's device only.
    if (this.host == null) {
      this.host = Singleton<GameInfoManager>.Instance.HostDescription;
    }
    
    this.loadoutSharedData.LoadoutUI.LeaderboardsToggleButton.gameObject.SetActive(true);
    this.loadoutSharedData.LoadoutUI.ModeSwitchButton.gameObject.SetActive(false);
    
    this.loadoutSharedData.LoadoutUI.Cover.DisplayObject(true, false, false);
    
    LoadoutChallengeUI challengeUI = this.loadoutSharedData.LoadoutUI.ChallengeUI;
    // Both localization keys are built by appending the current challenge's Key to a fixed prefix,
    // so each challenge needs its own title and description entries.
    challengeUI.Title.text = LanguageManager.Instance.GetTextValue("UI-Loadout-Challenge-Title_" + Singleton<GameInfoManager>.Instance.CurrentChallenge.Key);
    challengeUI.Description.text = LanguageManager.Instance.GetTextValue("UI-Loadout-Challenge-Description_" + Singleton<GameInfoManager>.Instance.CurrentChallenge.Key);
    this.loadoutSharedData.LoadoutUI.ChallengeUI.Container.SetActive(true);
    
    StartCoroutine(FinishEnable());
  }
  
  private IEnumerator FinishEnable() {
    yield return NetWaitFor.Seconds(this, 0.2f);
    
    this.canInput = true;
  }
  
  private bool canInput = false;
  public override void DoAction() {
    if (this.canInput) {
      // Voting is only evaluated once at least one player description exists.
      if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 0) {
        bool allPlayersVoted = PlayerVotingManager.Instance.AllPlayersVoted();
        
        // The countdown follows the votes. A running countdown is cancelled as soon as anyone is
        // unvoted, and a stopped one starts once everyone has voted, calling HandleStart when it
        // ends.
        if (this.loadoutSharedData.LoadoutUI.CountdownTimer.InProgress) {
          if (!allPlayersVoted) {
            this.loadoutSharedData.LoadoutUI.CountdownTimer.StopCountdown();
          }
        } else if (allPlayersVoted) {
          this.loadoutSharedData.LoadoutUI.CountdownTimer.StartCountdown(HandleStart);
        }
      }
      
      if (!this.loadoutSharedData.DialogOpen) {
        // On a device without a mouse, Start acts like Escape, both here and when closing a dialog
        // below.
        if (this.host.InputDevice.GetButtonUp("mEscape") || (!this.host.InputDevice.hasMouse && this.host.InputDevice.GetButtonUp("mStart"))) {
          this.loadoutSharedData.OpenMenu(this.loadoutSharedData.LoadoutUI.LeaveMenu);
        } else if (this.host.InputDevice.GetButtonUp("mOption")) {
          OpenLeaderboards();
        }
      } else {
        this.loadoutSharedData.LoadoutUI.CurrentMenu.ProcessMenuNavigation(this.host.InputDevice);
        
        if (this.host.InputDevice.GetButtonUp("mAccept")) {
          this.loadoutSharedData.LoadoutUI.CurrentMenu.CurrentButton.onClick.Invoke();
        } else if (this.host.InputDevice.GetButtonUp("mEscape") || this.host.InputDevice.GetButtonUp("mBack") || (!this.host.InputDevice.hasMouse && this.host.InputDevice.GetButtonUp("mStart"))) {
          this.loadoutSharedData.CloseMenu();
        }
      }
    }
  }
  
  private void HandleStart() {
    // Votes are checked again because they can change while the countdown runs. If any vote is
    // missing when it ends, nothing happens.
    if (PlayerVotingManager.Instance.AllPlayersVoted()) {
      this.canInput = false;
      AudioController.PlayOneShot("event:/UI/BTN_Start", transform.position);
      
      this.loadoutSharedData.LoadScene("Hive");
    }
  }
  
  public void OpenLeaderboards() {
    this.loadoutSharedData.OpenLeaderboards(OnLeaderboardClose);
    // Input is suspended while the leaderboards are shown. OnLeaderboardClose restores it through
    // the same 0.2 second delay that DoEnable uses.
    this.canInput = false;
  }
  
  private void OnLeaderboardClose() {
    StartCoroutine(FinishEnable());
  }
  
  public override void DoDisable() {
    base.DoDisable();
    
    this.canInput = false;
  }
}

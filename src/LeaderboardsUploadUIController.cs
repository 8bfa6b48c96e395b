/*
 * Sends a finished run's result to the Steam leaderboard of the current challenge and shows a
 * submitting overlay until it succeeds or is cancelled. UploadScore packs the values into one
 * ranked score plus two details, keeps the request for retries, and either uploads or, without a
 * Steam logon, reports a failure after 1.5 s. OnUploadComplete ends in a one-second success delay
 * or the error menu, which Update then drives with the host's device until Resubmit or Cancel.
 * IsUploading stays true throughout.
 */
using UnityEngine;

public class LeaderboardsUploadUIController : MonoBehaviour {

    [SerializeField]
    private GameObject submittingUI;
    [SerializeField]
    private Menu errorMenu;

    private SteamLeaderboards.UploadRequest uploadRequest;
    private bool isUploading;

    public bool IsUploading {
        get {
            return isUploading;
        }
    }

    /// <summary>
    /// Runs the error menu only while it is shown; Accept fires the selected button's onClick.
    /// </summary>
    private void Update() {
        if (errorMenu.Container.activeSelf) {
            errorMenu.ProcessMenuNavigation(Singleton<GameInfoManager>.Instance.HostDescription.InputDevice);

            if (Singleton<GameInfoManager>.Instance.HostDescription.InputDevice.GetButtonUp("mAccept")) {
                errorMenu.CurrentButton.onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// The ranked value goes in the Steam score and the other two in details, in the order
    /// LeaderboardRow.Update reads them. Time is sent in whole milliseconds, so 83.4567 s becomes
    /// 83457.
    /// </summary>
    public void UploadScore(int aScore, int aDepth, float aMissionTime) {
        isUploading = true;
        submittingUI.SetActive(true);

        int scoreToUpload = 0;
        int[] details = new int[2];
        switch (Singleton<GameInfoManager>.Instance.CurrentChallenge.RankMethod) {
            case Challenge.RANK_METHOD.Score:
                scoreToUpload = aScore;
                details[0] = Mathf.RoundToInt(aMissionTime * 1000);
                details[1] = aDepth;
                break;
            case Challenge.RANK_METHOD.Speed:
                scoreToUpload = Mathf.RoundToInt(aMissionTime * 1000);
                details[0] = aScore;
                details[1] = aDepth;
                break;
            case Challenge.RANK_METHOD.Depth:
                scoreToUpload = aDepth;
                details[0] = aScore;
                details[1] = Mathf.RoundToInt(aMissionTime * 1000);
                break;
        }

        uploadRequest = new SteamLeaderboards.UploadRequest(scoreToUpload, OnUploadComplete, details);

        if (Steamworks.SteamUser.BLoggedOn()) {
            Singleton<SteamLeaderboards>.Instance.UploadScore(Singleton<GameInfoManager>.Instance.CurrentChallenge, uploadRequest);
        }
        else {
            StartCoroutine(ProcessOfflineUploadFailure());
        }
    }
    /// <summary>
    /// Feeds a zero m_bSuccess into the normal callback, so an offline attempt ends in the same
    /// error dialog.
    /// </summary>
    private System.Collections.IEnumerator ProcessOfflineUploadFailure() {
        yield return NetWaitFor.Seconds(this, 1.5f);
        var failedUpload = new Steamworks.LeaderboardScoreUploaded_t();
        failedUpload.m_bSuccess = 0;
        OnUploadComplete(failedUpload);
    }
    private void OnUploadComplete(Steamworks.LeaderboardScoreUploaded_t pCallback) {
        if (System.Convert.ToBoolean(pCallback.m_bSuccess)) {
            StartCoroutine(FinishUploadSucess());
        }
        else {
            ActivateErrorDialog(true);
        }
    }
    private System.Collections.IEnumerator FinishUploadSucess() {
        yield return NetWaitFor.Seconds(this, 1f);
        submittingUI.SetActive(false);
        isUploading = false;
    }

    /// <summary>
    /// Retries with the stored request, so the values are not packed again.
    /// </summary>
    public void Resubmit() {
        ActivateErrorDialog(false);
        if (Steamworks.SteamUser.BLoggedOn()) {
            Singleton<SteamLeaderboards>.Instance.UploadScore(Singleton<GameInfoManager>.Instance.CurrentChallenge, uploadRequest);
        }
        else {
            StartCoroutine(ProcessOfflineUploadFailure());
        }
    }
    public void Cancel() {
        ActivateErrorDialog(false);
        submittingUI.SetActive(false);
        isUploading = false;
    }

    /// <summary>
    /// Switches the host to the Menu controller map while the dialog is up and back to Default when
    /// it closes.
    /// </summary>
    public void ActivateErrorDialog(bool aActivate) {
        errorMenu.Container.SetActive(aActivate);
        if (aActivate) {
            Singleton<GameInfoManager>.Instance.HostDescription.SetActiveControllerMap("Menu");
        }
        else {
            Singleton<GameInfoManager>.Instance.HostDescription.SetActiveControllerMap("Default");
        }
    }
}

/// <summary>
/// Serializable settings holders for bug reporting: a hosted mailer toggle with its recipient and
/// key, SMTP mail settings, and one input field's name, required flag and choices.
/// </summary>
[System.Serializable]
public class HostedMailer
{
    public bool useHostedMailer;
    public string mailTo = string.Empty;
    public string key = "YOUR_HOSTED_MAILER_KEY";
}

[System.Serializable]
public class MailSettings
{
    public bool sendMail;
    public bool smtpSsl;
    public bool acceptAnyCertificate;
    public string mailTo = string.Empty;
    public string mailFrom = string.Empty;
    public string mailSubject = "Bug Report";
    public string smtpServer = string.Empty;
    /// <summary>
    /// Default SMTP port; smtpSsl is a separate flag and does not change this value here.
    /// </summary>
    public int smtpPort = 25;
    public string smtpUser = string.Empty;
    public string smtpPassword = "YOUR_SMTP_PASSWORD";
}

[System.Serializable]
public class BugInputField
{
    public string name;
    public bool required;
    public string[] choices;
}

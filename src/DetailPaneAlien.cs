/// <summary>
/// Adds nothing to DetailPane; only the type differs, and its behaviour is identical.
/// </summary>
public class DetailPaneAlien : DetailPane
{

}

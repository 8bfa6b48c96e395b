/// <summary>
/// Distinguishes plain text dialogue phases from branched text phases.
/// </summary>
public enum DialoguerTextPhaseType
{
	Text,
	BranchedText
}

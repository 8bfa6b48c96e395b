/// <summary>
/// Jumper sex, as stored in PlayerDescription.sex and used to pick the name list.
/// </summary>
public enum Sex
{
	female,
	male,
	unisex,
	robot
}

/*
 * Campaign map enumerations for action availability, the faction holding a node, and the animation
 * a node plays.
 */
namespace HiveJump.Campaign
{
	public enum ActionStatus
	{
		Unavailable,
		Available,
		NotEnoughGoo
	}

	public enum Faction
	{
		Unoccupied,
		Human,
		Alien
	}

	public enum NodeAnimationType
	{
		FortReinforce,
		Trap,
		Mech,
		Recon,
		Scan,
		PsyScan,
		Bombard,
		HiveReinforce,
		HiveDemolished,
		FortDemolished,
		TrapSprung
	}
}

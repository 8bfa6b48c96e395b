/// <summary>
/// Shared game enumerations; several are bit flags whose combined members are unions of single
/// bits, and some start at 1 so that zero names no member.
/// </summary>
public enum ALERT_TYPE
{
	LevelModifier,
	Ambush
}

/// <summary>
/// Values follow declaration order, so None is 20 and the two members after it are 21 and 22;
/// inserting a member shifts every later value.
/// </summary>
public enum BONUS_TYPE
{
	PlayerSpeed,
	PlayerJetpackFuel,
	PlayerHealth,
	PlayerOverheatCapacity,
	PlayerOverheatRegen,
	PlayerHealthRegen,
	PlayerUtilityCooldown,
	PlayerKnockbackResist,
	PlayerGooBonus,
	PlayerAcidResist,
	PlayerFireResist,
	PlayerIceResist,
	PlayerGasResist,
	PlayerPhysResist,
	PlayerImpaleResist,
	PlayerDeathResist,
	BackpackHeal,
	HiveRespawnFaster,
	HiveDarkIncrease,
	HiveThreatReduction,
	None,
	PlayerElectricResist,
	PlayerPlasmaResist
}

public enum BOSS_TYPE
{
	crusher,
	harvester,
	scorcher,
	caretaker,
	queen
}

public enum BUILD_TYPE
{
	Demo,
	Release,
	Development
}

public enum CUSTOMIZATION_TYPE
{
	color,
	icon,
	skin
}

public enum DATA_TYPE
{
	profile,
	settings,
	stats
}

public enum DEVICE_TYPE
{
	generic,
	keymouse,
	PS3,
	PS4,
	steam,
	x360,
	xone,
	wiiu
}

public enum DIFFICULTY
{
	easy,
	medium,
	hard,
	insane,
	impossible
}

public enum DIRECTION
{
	up,
	left,
	down,
	right,
	none,
	all
}

public enum DISCOUNT_TYPE
{
	bomb,
	weapon,
	utility
}

public enum ENEMY_RANK
{
	None,
	Regular,
	Elite,
	Any
}

/// <summary>
/// Bit flags: Ground is 17 (Soldier and Drone), Flying is 14 (Buzzer, Healer and Gasbag) and Any is
/// 15, covering Soldier, Buzzer, Healer and Gasbag.
/// </summary>
public enum ENEMY_TYPE
{
	None = 0,
	Soldier = 1,
	Buzzer = 2,
	Healer = 4,
	Gasbag = 8,
	Drone = 16,
	Ground = Soldier | Drone,
	Flying = Buzzer | Healer | Gasbag,
	Any = Soldier | Buzzer | Healer | Gasbag
}

public enum EQUIPMENT_TYPE
{
	weapon,
	bomb,
	utility
}

public enum GAME_TYPE
{
	Arcade,
	Campaign,
	Tutorial,
	Challenge
}

public enum ICON_TYPE
{
	inactive,
	active,
	selected
}

public enum INPUT_METHOD
{
	None,
	OnDown,
	OnUp
}

/// <summary>
/// Starts at 1, so Relic through Transition are 2 to 6 and a default value of 0 matches no member.
/// </summary>
public enum LEVEL_TYPE
{
	Hive = 1,
	Relic,
	Ambush,
	Boss,
	Queen,
	Transition
}

public enum MENU_DIRECTION
{
	horizontal,
	vertical
}

public enum MODE_TYPE
{
	customization,
	equipment,
	none
}

/// <summary>
/// Bit flags: PotentiallyWalkable is 3 and Open is 7; Corner (8) is in neither combination.
/// </summary>
public enum NODE_TYPE
{
	Walkable = 1,
	Destructible = 2,
	Liquid = 4,
	Corner = 8,
	PotentiallyWalkable = Walkable | Destructible,
	Open = Walkable | Destructible | Liquid
}

public enum NetMsgType
{
	Nothing,
	InputType,
	InterfaceType,
	LoadoutInfo,
	LoadoutStatus,
	LoadoutRequest,
	SyncData,
	AsyncAction,
	PauseExit,
	SyncKick,
	LevelInitialized,
	LoadHiveScene,
	HiveSceneLoaded,
	PlayerStuck,
	PlayerSuicide,
	HiveData
}

public enum OBJECT_TYPE
{
	Player,
	Backpack
}

public enum PANEL_CATEGORY
{
	Stats,
	Store,
	Relics,
	Aliens,
	Bios,
	Misc
}

public enum PATH_RESULT
{
	Success,
	SuccessWithoutPath,
	Failure
}

public enum PROFILE_COMPONENT
{
	Equipment = 1,
	ActiveEquipmentIndices,
	Goo
}

public enum PROFILE_TYPE
{
	permanent,
	guest,
	challenge
}

public enum PhaseState
{
	Inactive,
	Start,
	Action,
	Complete
}

public enum REINFORCEMENT_STATUS
{
	counting_down,
	incoming,
	blocked,
	unavailable
}

public enum SIDE
{
	left,
	right
}

public enum SORT_LAYER
{
	inactive,
	active
}

public enum STAT_SCOPE
{
	player,
	team
}

/// <summary>
/// Numbering starts at 1, so LeastHealth is 3, MostHealth is 4 and zero names no mode.
/// </summary>
public enum TARGETING_MODE
{
	ShortestDistance = 1,
	FarthestDistance,
	LeastHealth,
	MostHealth
}

/// <summary>
/// Single-bit values, so target kinds can be combined with bitwise OR; for example, Player | Nuke
/// is 5.
/// </summary>
public enum TARGETING_TYPE
{
	Player = 1,
	Backpack = 2,
	Nuke = 4,
	AI = 8
}

public enum TILES
{
	All,
	EnemySpawner,
	BossSpawner,
	DebrisSpawner,
	CrawlerSpawner,
	Destructible,
	RelicDoor
}

public enum ValueDescriptionTypes
{
	INT,
	FLOAT,
	BOOL,
	VECTOR2,
	VECTOR3,
	STRING,
	ARRAY,
	NONE
}

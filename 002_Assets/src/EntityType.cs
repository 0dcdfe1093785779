/// <summary>
/// Lists entity kinds with implicit values, so UiElement is 0 and inserting a member renumbers
/// every later one.
/// </summary>
public enum EntityType{
	UiElement,
	FlyerRabbid,
	BatterRabbid,
	Text,
	Planet,
	GasTank,
	Coin,
	TailPiece,
	Nebula,
	Flag,
	Vortex,
	DogapultShip,
	SurfaceItem,
	Ufo,
	Mine,
	RaceCheckpoint,
	GenericGameItem,
	Pushable,

	// Missions
	MissionCompleteRabbid,
	TitleScreenRabbid
}

/// <summary>
/// Event categories from Basic through Tweener, with implicit values starting at zero.
/// </summary>
public enum FEventType
{
	Basic,
	Application,
	Game,
	Scene,
	State,
	Level,
	Diorama,
	UserInput,
	Entity,
	Effect,
	Tweener
}

/// <summary>
/// Build indices of the game's scenes.
/// </summary>
public enum SCENE_ENUM
{
	StartUp,
	GameAndUI,
	InGame,
	Transition,
}

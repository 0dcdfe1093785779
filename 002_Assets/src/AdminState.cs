/// <summary>
/// The admin tools' state: GameScene only constructs it, and nothing enters it.
/// </summary>
public class AdminState : State
{
}

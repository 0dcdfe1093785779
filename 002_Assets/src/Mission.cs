/// <summary>
/// One mission: its type, its string parameters and whether it is completed.
/// </summary>
public struct Mission
{
	public MissionType type;
	public string[] param;
	public bool completed;
}

/// <summary>
/// Pairs a body id with a flag for rotating visuals to match that body.
/// </summary>
public struct FChipmunkData
{
	public int bodyId;
	public bool rotateVisualsToMachChipmunkBody;
}

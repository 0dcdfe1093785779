/// <summary>
/// Receives an event identified only by an integer index.
/// </summary>
public interface IListenerDispatcher
{
	void handleEvent(int _index);
}

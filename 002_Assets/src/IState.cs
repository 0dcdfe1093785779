/// <summary>
/// A state exposing a settable StateMachine plus enter, execute and exit methods, where enter
/// receives an IStatedObject.
/// </summary>
public interface IState {
	StateMachine stateMachine { get; set; }
	
	void enter(IStatedObject _parent);
	void execute();
	void exit();
}

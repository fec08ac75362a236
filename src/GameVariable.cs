/// <summary>
/// Holds no state, and its constructor and Init both do nothing.
/// </summary>
public class GameVariable {
	
	public GameVariable() {}
	
	public void Init() {}
}

/*
 * Singleton component created lazily: the first read of Instance instantiates the
 * "GameCenterManager" resource prefab and caches its component. It also exposes a Game Center
 * connection flag.
 */
using UnityEngine;

public class GameCenterManager : MonoBehaviour {

	static private GameCenterManager s_instance = null;

	#region SerializedFields


	#endregion


	#region Fields

	private bool m_connectedToGameCenter;

	#endregion


	#region Properties

	static public GameCenterManager Instance
	{
		get {
			if (s_instance == null)
			{
				// This assumes the resource exists and holds this component.
				s_instance = (Instantiate(Resources.Load("GameCenterManager")) as GameObject).GetComponent<GameCenterManager>();
				}
				return s_instance;
			}
		}

	public bool ConnectedToGameCenter
	{

		get { return m_connectedToGameCenter; }

	}

	#endregion


	#region Methods

	public void OnMsdkInitialized()
	{

	}

	#endregion

}

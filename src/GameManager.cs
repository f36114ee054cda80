/*
 * Lazy singleton: Instance constructs the first object, which registers itself; later
 * constructions only log an error.
 */
using UnityEngine;

public class GameManager {

	private static GameManager instance = null;

	public static GameManager Instance
	{
		get
		{
			if (instance == null)
			{
				new GameManager();
			}
			return instance;
		}
	}

	public GameManager()
	{
		if (instance != null)
		{
			Debug.LogError ("Multiple instanciation of GameManager");
			return;
		}

		instance = this;	
	}

}

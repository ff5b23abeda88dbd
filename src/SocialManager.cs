// Plain stand-in for the game's platform leaderboards (an outside service): never signs in, shows nothing.
using UnityEngine;

public class SocialManager : MonoBehaviour
{
	private static SocialManager _instance;

	public static SocialManager GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<SocialManager>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void Init()
	{
	}

	public void ShowLeaderBoards()
	{
	}
}

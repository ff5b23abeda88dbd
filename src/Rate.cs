// Plain stand-in for the game's rate-the-app prompt (an outside store service): never prompts.
using UnityEngine;

public class Rate : MonoBehaviour
{
	private static Rate _instance;

	public static Rate getInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<Rate>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void checkRate()
	{
	}
}

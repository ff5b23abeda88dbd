// The game's UI sound player. There is no audio output here, so the click sound is a no-op.
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	private static AudioManager _instance;

	public static AudioManager GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<AudioManager>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void PlayButtonSound()
	{
	}
}

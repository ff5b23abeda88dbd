// The game's tutorial highlight layer: the masks that dim the screen around the element a tutorial points at.
using System.Collections.Generic;
using UnityEngine;

public class TutorialUI : MonoBehaviour
{
	public List<GameObject> masks = new List<GameObject>();

	private static TutorialUI _instance;

	public static TutorialUI GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<TutorialUI>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void CloseMasks()
	{
		foreach (GameObject mask in masks)
		{
			if (mask != null)
				mask.SetActive(false);
		}
	}
}

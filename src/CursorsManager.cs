// The game's mouse-cursor catalogue: the texture and hot spot for each cursor state.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CursorsManager : MonoBehaviour
{
	public enum CursorType
	{
		NORMAL,
		HOVER,
		ROTATE
	}

	[Serializable]
	public class CursorData
	{
		public CursorType type;
		public Texture2D texture;
		public Vector2 hotSpot;
		public CursorMode cursorMode = CursorMode.Auto;
	}

	public List<CursorData> cursors = new List<CursorData>();

	private static CursorsManager _instance;

	public static CursorsManager GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<CursorsManager>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// The first entry of that type; without one, the system cursor (no texture).
	/// </summary>
	public CursorData GetCursorByType(CursorType type)
	{
		foreach (CursorData data in cursors)
		{
			if (data != null && data.type == type)
				return data;
		}
		return new CursorData { type = type };
	}
}

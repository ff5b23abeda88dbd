// The game's sprite lookup by atlas and name. The art is not here, so each lookup gives a blank sprite carrying the requested name.
using System.Collections.Generic;
using UnityEngine;

public class SpritesAtlas : MonoBehaviour
{
	private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	private static SpritesAtlas _instance;

	public static SpritesAtlas GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<SpritesAtlas>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// The same sprite object for the same atlas and name; its name is spriteName.
	/// </summary>
	public Sprite GetSprite(string atlasName, string spriteName)
	{
		string key = atlasName + "/" + spriteName;
		Sprite sprite;
		if (sprites.TryGetValue(key, out sprite) && sprite != null)
			return sprite;

		sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		sprite.name = spriteName;
		sprites[key] = sprite;
		return sprite;
	}
}

// The game's player settings (graphics quality, sound, music, sensitivity, vibration, steering), kept in PlayerPrefs.
using UnityEngine;

public class GameSettings : MonoBehaviour
{
	public enum QualitySetting
	{
		Low,
		Medium,
		High
	}

	public delegate void GameSettingsChanged();

	/// <summary>
	/// Raised after any setting changes value.
	/// </summary>
	public static event GameSettingsChanged OnGameSettingsChanged;

	const string GraphicsQualityKey = "settings_graphics_quality";
	const string SoundKey = "settings_sound";
	const string MusicKey = "settings_music";
	const string SensitivityKey = "settings_sensitivity";
	const string VibrationKey = "settings_vibration";
	const string ExcavatorISOKey = "settings_excavator_iso";
	const string SteeringKey = "settings_steering";

	public QualitySetting defaultQuality = QualitySetting.High;
	/// <summary>
	/// Used instead of defaultQuality when CameraSettings flagged a low-memory device
	/// (PlayerPrefs "GraphicsQualityChanged").
	/// </summary>
	public QualitySetting lowMemoryQuality = QualitySetting.Low;

	private static GameSettings _instance;

	public static GameSettings GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<GameSettings>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public int GetGraphicsQuality()
	{
		return PlayerPrefs.GetInt(GraphicsQualityKey, (int)GetDefaultQuality());
	}

	/// <summary>
	/// Stores the default quality for this device unless the player already has one.
	/// </summary>
	public void SetDefaultGraphicSettings()
	{
		if (!PlayerPrefs.HasKey(GraphicsQualityKey))
			SetInt(GraphicsQualityKey, (int)GetDefaultQuality());
	}

	QualitySetting GetDefaultQuality()
	{
		return PlayerPrefs.GetInt("GraphicsQualityChanged", 0) == 1 ? lowMemoryQuality : defaultQuality;
	}

	public float GetSoundValue()
	{
		return PlayerPrefs.GetFloat(SoundKey, 1f);
	}

	public void SetSoundValue(float value)
	{
		SetFloat(SoundKey, value);
	}

	public float GetMusicValue()
	{
		return PlayerPrefs.GetFloat(MusicKey, 1f);
	}

	public void SetMusicValue(float value)
	{
		SetFloat(MusicKey, value);
	}

	public float GetSensitvityValue()
	{
		return PlayerPrefs.GetFloat(SensitivityKey, 1f);
	}

	public void SetSensitvityValue(float value)
	{
		SetFloat(SensitivityKey, value);
	}

	public bool GetVibrationValue()
	{
		return PlayerPrefs.GetInt(VibrationKey, 1) == 1;
	}

	public void SetVibrationValue(bool value)
	{
		SetInt(VibrationKey, value ? 1 : 0);
	}

	/// <summary>
	/// ISO excavator controls by default; false means SAE.
	/// </summary>
	public bool IsExcavatorSteeringISO()
	{
		return PlayerPrefs.GetInt(ExcavatorISOKey, 1) == 1;
	}

	public void SetExcavatorSteeringISO(bool value)
	{
		SetInt(ExcavatorISOKey, value ? 1 : 0);
	}

	/// <summary>
	/// Index of the chosen steering method (UISettings.steeringName).
	/// </summary>
	public int GetSteeringValue()
	{
		return PlayerPrefs.GetInt(SteeringKey, 0);
	}

	public void SetSteeringValue(int value)
	{
		SetInt(SteeringKey, value);
	}

	void SetInt(string key, int value)
	{
		if (PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == value)
			return;
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
		Changed();
	}

	void SetFloat(string key, float value)
	{
		if (PlayerPrefs.HasKey(key) && PlayerPrefs.GetFloat(key) == value)
			return;
		PlayerPrefs.SetFloat(key, value);
		PlayerPrefs.Save();
		Changed();
	}

	void Changed()
	{
		if (OnGameSettingsChanged != null)
			OnGameSettingsChanged();
	}
}

// Plain stand-in for the game's Facebook SDK wrapper (an outside service): no sign-in, invite, post or event ever succeeds.
using System.Collections.Generic;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
	public delegate void FbInitialized();

	/// <summary>
	/// Would be raised once the SDK is ready. There is no SDK here, so it is never raised (CheckLVL
	/// subscribes to it and its handler only works on Android).
	/// </summary>
	public static event FbInitialized OnFbInitialized;

	private static FacebookManager _instance;

	public static FacebookManager GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<FacebookManager>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void Init()
	{
	}

	/// <summary>
	/// No invite can be sent, so the caller gets its InvalidInvite reply.
	/// </summary>
	public void Invite(GameObject caller)
	{
		if (caller != null)
			caller.SendMessage("InvalidInvite", SendMessageOptions.DontRequireReceiver);
	}

	public void Publish(string text)
	{
	}

	public void LogEvent(string name, float value, Dictionary<string, object> parameters)
	{
	}
}

// Stand-in for LeanTween: value tweens (linear, like LeanTween's default) run over frames by a hidden DontDestroyOnLoad object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
	public GameObject gameObject;
	public float from;
	public float to;
	public float time;
	public float passed;
	internal Action<float> onUpdate;

	public LTDescr setOnUpdate(Action<float> onUpdate)
	{
		this.onUpdate = onUpdate;
		return this;
	}
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
	static LeanTween s_Runner;

	/// <summary>Tweens a float from "from" to "to" over time seconds; setOnUpdate receives the value each frame, ending with "to".</summary>
	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		Init();
		LTDescr tween = new LTDescr { gameObject = gameObject, from = from, to = to, time = time };
		s_Tweens.Add(tween);
		return tween;
	}

	/// <summary>Stops every tween on gameObject without a last update.</summary>
	public static void cancel(GameObject gameObject)
	{
		s_Tweens.RemoveAll(t => ReferenceEquals(t.gameObject, gameObject));
	}

	static void Init()
	{
		if (s_Runner != null)
			return;
		GameObject go = new GameObject("~LeanTween");
		go.hideFlags = HideFlags.HideAndDontSave;
		DontDestroyOnLoad(go);
		s_Runner = go.AddComponent<LeanTween>();
	}

	void Update()
	{
		float dt = Time.deltaTime;
		// Work on a copy: an update callback may start or cancel tweens.
		foreach (LTDescr tween in s_Tweens.ToArray())
		{
			if (!s_Tweens.Contains(tween))
				continue;
			// A tween whose object was destroyed stops.
			if (tween.gameObject == null)
			{
				s_Tweens.Remove(tween);
				continue;
			}
			tween.passed += dt;
			bool done = tween.passed >= tween.time;
			float ratio = done || tween.time <= 0.0f ? 1.0f : tween.passed / tween.time;
			float val = tween.from + (tween.to - tween.from) * ratio;
			if (done)
				s_Tweens.Remove(tween);
			if (tween.onUpdate != null)
				tween.onUpdate(val);
		}
	}
}

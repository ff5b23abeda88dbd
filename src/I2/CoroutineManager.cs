/*
 * Runs coroutines for code without its own MonoBehaviour by creating, on first use, one hidden
 * unsaved GameObject whose component hosts them all; it survives scene loads only when created in
 * play mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace I2
{
	public class CoroutineManager : MonoBehaviour
	{
		static CoroutineManager mInstance;
		
		public static Coroutine Start( System.Collections.IEnumerator coroutine )
		{
			if (mInstance == null)
			{
				GameObject GO = new GameObject("_Coroutiner");
				GO.hideFlags = HideFlags.HideAndDontSave;
				mInstance = GO.AddComponent<CoroutineManager>();
				if ( Application.isPlaying)
					DontDestroyOnLoad(GO);
			}
			return mInstance.StartCoroutine( coroutine );
		}
	}
}

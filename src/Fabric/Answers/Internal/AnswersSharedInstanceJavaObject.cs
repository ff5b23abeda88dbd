#if UNITY_ANDROID || UNITY_EDITOR
using UnityEngine;
using Fabric.Answers.Internal.MiniJSON;

namespace Fabric.Answers.Internal
{
	class AnswersSharedInstanceJavaObject
	{
		AndroidJavaObject javaObject;

		public AnswersSharedInstanceJavaObject ()
		{
			AndroidJavaClass answersClass = new AndroidJavaClass ("com.crashlytics.android.answers.Answers");

			this.javaObject = answersClass.CallStatic<AndroidJavaObject> ("getInstance");
		}

		public void Log (string methodName, AnswersEventInstanceJavaObject eventInstance)
		{
			this.javaObject.Call (methodName, eventInstance.javaObject);
		}
	}
}
#endif

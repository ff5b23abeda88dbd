// Stand-in for Unity's Android Java bridge as a desktop player has it: no Java VM, so classes resolve to no class (GetRawClass() is IntPtr.Zero) and every Java call fails.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject
	{
		/// <summary>The Java class name this object was asked for.</summary>
		protected readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
		}

		protected static Exception NoJava(string className, string member)
		{
			return new InvalidOperationException("AndroidJavaObject: Java is only available on Android (" + className + "." + member + ")");
		}

		public IntPtr GetRawClass()
		{
			return IntPtr.Zero;
		}

		public void Call(string methodName, params object[] args)
		{
			throw NoJava(m_ClassName, methodName);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			throw NoJava(m_ClassName, methodName);
		}

		public T Get<T>(string fieldName)
		{
			throw NoJava(m_ClassName, fieldName);
		}

		public T GetStatic<T>(string fieldName)
		{
			throw NoJava(m_ClassName, fieldName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}

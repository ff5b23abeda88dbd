// Stand-in for small Unity services: SystemInfo, WWW's URL escaping and TextAsset.
using System;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>The memory this process may use, in megabytes.</summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024L * 1024L)); } }
	}

	public sealed class WWW
	{
		/// <summary>Form-style escaping, as Unity's: spaces become '+', other reserved characters %XX.</summary>
		public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }

		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
		public override string ToString() { return text; }
	}
}

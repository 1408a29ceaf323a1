// Stand-in for Unity's AndroidJavaClass and AndroidJavaObject, written for this project (not Unity's
// code). Only java.util.Locale is known: Locale.getDefault().getLanguage() gives the machine's
// two-letter language (from $LANG, else CultureInfo.CurrentUICulture).
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		/// <summary>
		/// Only Locale.getLanguage gives an answer, read from $LANG or the UI culture. Every other
		/// method throws NotSupportedException, whereas Unity calls the Java method through JNI.
		/// </summary>
		public T Call<T>(string methodName, params object[] args)
		{
			if (className == "java.util.Locale" && methodName == "getLanguage") return (T)(object)Language();
			throw new NotSupportedException("AndroidJavaObject " + className + "." + methodName + " is not available here");
		}
		public void Call(string methodName, params object[] args) => throw new NotSupportedException("AndroidJavaObject " + className + "." + methodName + " is not available here");

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (className == "java.util.Locale" && methodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("java.util.Locale");
			throw new NotSupportedException("AndroidJavaClass " + className + "." + methodName + " is not available here");
		}

		public void Dispose() { }

		static string Language()
		{
			string lang = Environment.GetEnvironmentVariable("LANG");
			if (!string.IsNullOrEmpty(lang) && lang.Length >= 2 && char.IsLetter(lang[0]) && char.IsLetter(lang[1]) && lang != "C" && !lang.StartsWith("C."))
				return lang.Substring(0, 2).ToLowerInvariant();
			string two = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return string.IsNullOrEmpty(two) || two == "iv" ? "en" : two;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

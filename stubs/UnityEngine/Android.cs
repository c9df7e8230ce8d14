// Stand-in for the Unity engine's Java bridge (AndroidJavaClass, AndroidJavaObject). There is no Java
// here: the objects record the calls made on them, and startActivity prints the intent it is handed.
using System.Collections.Generic;

namespace UnityEngine {
	public class AndroidJavaObject {
		public readonly string className;
		readonly List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();

		public AndroidJavaObject(string className, params object[] args) {
			this.className = className;
		}

		public void Call(string methodName, params object[] args) {
			calls.Add(new KeyValuePair<string, object[]>(methodName, args));
			if (methodName == "startActivity" && args.Length == 1 && args[0] is AndroidJavaObject intent) {
				Debug.Log("Starts activity: " + intent.Describe());
			}
		}

		/// <summary>Records the call; a builder call such as setAction answers the object itself.</summary>
		public T Call<T>(string methodName, params object[] args) {
			Call(methodName, args);
			return this is T self ? self : default(T);
		}

		/// <summary>A static field answers its own qualified name, as a string or as an object.</summary>
		public T GetStatic<T>(string fieldName) {
			string qualified = className + "." + fieldName;
			object value = typeof(T) == typeof(string) ? (object)qualified : new AndroidJavaObject(qualified);
			return (T)value;
		}

		/// <summary>Action, type and extras of an intent, from the calls that built it.</summary>
		string Describe() {
			string action = string.Empty, type = string.Empty, extras = string.Empty;
			foreach (KeyValuePair<string, object[]> call in calls) {
				if (call.Key == "setAction") {
					action = call.Value[0].ToString();
				} else if (call.Key == "setType") {
					type = call.Value[0].ToString();
				} else if (call.Key == "putExtra") {
					object key = call.Value[0];
					extras += " " + (key is AndroidJavaObject o ? o.className : key) + "=" + call.Value[1];
				}
			}
			return "action " + action + ", type " + type + ", extras" + extras;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}
	}
}

// Stand-in for Unity's Android bridge and the activity's ad plugin: every ad is ready and plays to its end.
using System;
using System.Collections;

namespace UnityEngine {
	public class AndroidJavaObject {
		protected readonly string m_ClassName;

		public AndroidJavaObject(string className) {
			m_ClassName = className;
		}

		public virtual void Call(string methodName, params object[] args) {
			throw new Exception("AndroidJavaObject " + m_ClassName + " has no method " + methodName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }

		public FieldType GetStatic<FieldType>(string fieldName) {
			if (m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return (FieldType) (object) AdActivity.Current;
			throw new Exception("AndroidJavaClass " + m_ClassName + " has no static field " + fieldName);
		}
	}

	// The activity with its ad plugin: init records where to answer; requestAd and hasAdIsReady answer
	// "id@success" on the next frame through SendMessage, as an ad that is ready and played to its end.
	internal class AdActivity : AndroidJavaObject {
		internal static readonly AdActivity Current = new AdActivity();
		string m_ObjectName;
		string m_MethodName;
		AdAnswerer m_Answerer;

		AdActivity() : base("android.app.Activity") { }

		public override void Call(string methodName, params object[] args) {
			switch (methodName) {
				case "init":
					m_ObjectName = (string) args[0];
					m_MethodName = (string) args[1];
					break;
				case "requestAd":
				case "hasAdIsReady":
					if (m_Answerer == null) m_Answerer = new GameObject("AndroidActivity").AddComponent<AdAnswerer>();
					m_Answerer.StartCoroutine(Answer(args[0] + "@success"));
					break;
				default:
					base.Call(methodName, args);
					break;
			}
		}

		IEnumerator Answer(string message) {
			yield return null;
			GameObject target = m_ObjectName == null ? null : GameObject.Find(m_ObjectName);
			if (target != null) target.SendMessage(m_MethodName, message);
		}
	}

	internal class AdAnswerer : MonoBehaviour { }
}

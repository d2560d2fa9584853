/*
 * Reaches a Java helper object through raw JNI to read a device ID. Start must run first: it
 * attaches the thread, fetches UnityPlayer.currentActivity, and builds the helper with that
 * activity. It also keeps the helper and its method id in fields, which getID needs; before Start
 * they are zero.
 */
using System;
using System.Runtime.InteropServices;

using UnityEngine;

public class FlurryGetDeviceID : MonoBehaviour
{
	IntPtr JavaClass;
	int getAndroid_ID;
	
	private static FlurryGetDeviceID m_Component = null;
	public static FlurryGetDeviceID comp
	{
		get
		{
			return m_Component;
		}
	}
	
	void Start()
	{
		m_Component = this;
		JavaVM.AttachCurrentThread();
		
		IntPtr jc_Activity = JNI.FindClass("com/unity3d/player/UnityPlayer");
		
		// Get field ID for the unity activity.
		int fid_Activity = JNI.GetStaticFieldID(jc_Activity, "currentActivity", "Landroid/app/Activity;");
		
		// Get the unity activity.
		IntPtr obj_Activity = JNI.GetStaticObjectField(jc_Activity, fid_Activity);
		
		Debug.Log("obj_Activity = " + obj_Activity);
		
		IntPtr jClass = JNI.FindClass("org/example/ScriptBridge/JavaClass");
		
		// Call constructor method of Java class
		int JavaClassconstruct = JNI.GetMethodID(jClass, "<init>", "(Landroid/app/Activity;)V");
		IntPtr object3 = JNI.NewObject(jClass, JavaClassconstruct, obj_Activity);
		
		Debug.Log("JavaClass object = " + object3);
		
		// A local reference lasts only for the current JNI frame, so a global reference keeps the
		// object usable in later getID calls.
		JavaClass = JNI.NewGlobalRef(object3);
		
		getAndroid_ID = JNI.GetMethodID(jClass, "getAndroid_ID", "()Ljava/lang/String;"); 
		
		// Results
		Debug.Log("JavaClass global ref = " + JavaClass);
		Debug.Log("JavaClass method id = " + getAndroid_ID);
	}
	
	public string getID()
	{
		// Any thread calling JNI must be attached to the VM, and getID may run on a different
		// thread than Start.
		JavaVM.AttachCurrentThread();
		IntPtr str_cacheDir = JNI.CallObjectMethod(JavaClass, getAndroid_ID);    
		
		Debug.Log("str_cacheDir = " + str_cacheDir);
		
		IntPtr stringPtr = JNI.GetStringUTFChars(str_cacheDir, 0);
		
		Debug.Log("stringPtr = " + stringPtr);
		
		// The UTF chars are copied into a managed string before they are released just below.
		string returnString = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(stringPtr);
		// Release the UTF chars of the Java string.
		JNI.ReleaseStringUTFChars(str_cacheDir, stringPtr);
		
		Debug.Log("return value is = " + returnString);
		
		return returnString;
		
	}
}

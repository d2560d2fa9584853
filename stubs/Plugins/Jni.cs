// Stands in for the raw JNI bindings (JavaVM, JNI) that FlurryGetDeviceID uses to read the Android
// id: lookups hand out non-zero handles, and the Java string's characters are the device id kept by
// the engine stand-in (SystemInfo.deviceUniqueIdentifier), in unmanaged memory until released.
using System;
using System.Runtime.InteropServices;

public static class JavaVM
{
	public static int AttachCurrentThread() { return 0; }
}

public static class JNI
{
	static int s_NextHandle = 1;

	static IntPtr Handle() { return new IntPtr(s_NextHandle++); }

	public static IntPtr FindClass(string name) { return Handle(); }
	public static int GetStaticFieldID(IntPtr clazz, string name, string sig) { return s_NextHandle++; }
	public static IntPtr GetStaticObjectField(IntPtr clazz, int fieldID) { return Handle(); }
	public static int GetMethodID(IntPtr clazz, string name, string sig) { return s_NextHandle++; }
	public static IntPtr NewObject(IntPtr clazz, int methodID, IntPtr arg) { return Handle(); }
	public static IntPtr NewGlobalRef(IntPtr obj) { return obj; }
	public static IntPtr CallObjectMethod(IntPtr obj, int methodID) { return Handle(); }

	public static IntPtr GetStringUTFChars(IntPtr str, int isCopy)
	{
		return Marshal.StringToHGlobalAnsi(UnityEngine.SystemInfo.deviceUniqueIdentifier);
	}

	public static void ReleaseStringUTFChars(IntPtr str, IntPtr chars)
	{
		Marshal.FreeHGlobal(chars);
	}
}

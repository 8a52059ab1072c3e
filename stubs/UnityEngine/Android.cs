// Stand-in for the Unity engine (not Unity itself): the Java bridge of an Android device. This
// platform is not Android, so the game never calls it; it exists so the code compiles.
using System;

namespace UnityEngine
{
    public struct jvalue { }

    public static class AndroidJNI
    {
        private static Exception NotAndroid() { return new PlatformNotSupportedException("no Android device"); }
        public static int AttachCurrentThread() { throw NotAndroid(); }
        public static IntPtr FindClass(string name) { throw NotAndroid(); }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { throw NotAndroid(); }
        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID) { throw NotAndroid(); }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { throw NotAndroid(); }
        public static bool IsInstanceOf(IntPtr obj, IntPtr clazz) { throw NotAndroid(); }
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NotAndroid(); }
        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NotAndroid(); }
    }

    public static class AndroidJNIHelper
    {
        public static jvalue[] CreateJNIArgArray(object[] args) { throw new PlatformNotSupportedException("no Android device"); }
        public static IntPtr GetMethodID(IntPtr clazz, string name, object[] args, bool isStatic) { throw new PlatformNotSupportedException("no Android device"); }
        public static IntPtr GetMethodID<T>(IntPtr clazz, string name, object[] args, bool isStatic) { throw new PlatformNotSupportedException("no Android device"); }
    }
}

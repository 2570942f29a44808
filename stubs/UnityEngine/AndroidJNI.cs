// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNIHelper,
// AndroidJNI, jvalue) as the game calls it. This is a plain stand-in written from the game's
// calls, not Unity's code. There is no Java side: calls do nothing, throw nothing, and return
// default values (null, IntPtr.Zero).

using System;

namespace UnityEngine
{
#pragma warning disable CS8981 // the name is Unity's, lower case as it is there
    public struct jvalue
    {
    }
#pragma warning restore CS8981

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return default(FieldType);
        }

        public IntPtr GetRawClass()
        {
            return IntPtr.Zero;
        }

        public IntPtr GetRawObject()
        {
            return IntPtr.Zero;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            return IntPtr.Zero;
        }

        // One empty jvalue per argument: there is no Java side to read them.
        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            return new jvalue[args == null ? 0 : args.Length];
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return IntPtr.Zero;
        }
    }
}

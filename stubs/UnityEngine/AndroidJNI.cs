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
        public bool z;
        public sbyte b;
        public char c;
        public short s;
        public int i;
        public long j;
        public float f;
        public double d;
        public IntPtr l;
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

        // One jvalue per argument; plain values are copied in, Java objects have no reference here
        // and stay IntPtr.Zero.
        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            if (args == null)
            {
                return new jvalue[0];
            }

            jvalue[] result = new jvalue[args.Length];
            for (int n = 0; n < args.Length; ++n)
            {
                object arg = args[n];
                if (arg is bool)
                {
                    result[n].z = (bool)arg;
                }
                else if (arg is sbyte)
                {
                    result[n].b = (sbyte)arg;
                }
                else if (arg is char)
                {
                    result[n].c = (char)arg;
                }
                else if (arg is short)
                {
                    result[n].s = (short)arg;
                }
                else if (arg is int)
                {
                    result[n].i = (int)arg;
                }
                else if (arg is long)
                {
                    result[n].j = (long)arg;
                }
                else if (arg is float)
                {
                    result[n].f = (float)arg;
                }
                else if (arg is double)
                {
                    result[n].d = (double)arg;
                }
            }
            return result;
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

// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass): the phone's Java side is absent, so calls do nothing.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

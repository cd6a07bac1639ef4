// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy): no Java VM here; objects
// remember their class and arguments, calls run nothing and answer the type's default value; a call or field answering a
// Java object gives an empty AndroidJavaObject standing for it (named after the member), on which calls do the same.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public string className { get; private set; }
        public object[] constructorArgs { get; private set; }

        public AndroidJavaObject(string _className, params object[] _args) { this.className = _className; this.constructorArgs = _args ?? new object[0]; }

        public void Call(string _methodName, params object[] _args) { }
        public T Call<T>(string _methodName, params object[] _args) { return this.Answer<T>(_methodName); }
        public void CallStatic(string _methodName, params object[] _args) { }
        public T CallStatic<T>(string _methodName, params object[] _args) { return this.Answer<T>(_methodName); }
        public T Get<T>(string _fieldName) { return this.Answer<T>(_fieldName); }
        public void Set<T>(string _fieldName, T _val) { }
        public T GetStatic<T>(string _fieldName) { return this.Answer<T>(_fieldName); }

        private T Answer<T>(string _member)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(this.className + "." + _member) : default(T);
        }
        public void SetStatic<T>(string _fieldName, T _val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string _className) : base(_className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string _javaInterface) { this.javaInterface = _javaInterface; }
    }
}

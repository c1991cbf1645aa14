// Stand-in for Unity's Android Java bridge: AndroidJavaObject/AndroidJavaClass look up a stand-in
// class by the Java class name ([JavaClass]) and call its C# method of the same name. A plugin
// calls back into the game as UnitySendMessage does: GameObject.Find(name).SendMessage(method, arg).
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class JavaClass : Attribute
    {
        public readonly string name;
        public JavaClass(string name) { this.name = name; }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly Type type;
        protected object instance;

        public AndroidJavaObject(string className, params object[] args) : this(className, false, args) { }

        protected AndroidJavaObject(string className, bool isStatic, object[] args)
        {
            type = typeof(AndroidJavaObject).Assembly.GetTypes()
                .FirstOrDefault(t => t.GetCustomAttribute<JavaClass>()?.name == className);
            if (type == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
            if (!isStatic) instance = Activator.CreateInstance(type, args);
        }

        object Invoke(string methodName, object[] args)
        {
            MethodInfo m = type.GetMethods().FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            return m.Invoke(m.IsStatic ? null : instance, args);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }
        public void Dispose() { }

        // UnitySendMessage: runs on the main thread in the next frame.
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            Host.Post(() => GameObject.Find(objectName)?.SendMessage(methodName, message));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true, new object[0]) { }
    }
}

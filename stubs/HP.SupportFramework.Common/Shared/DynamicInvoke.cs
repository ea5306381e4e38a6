// Stand-in for the host framework's late-bound loader (HP.SupportFramework.Shared.DynamicInvoke): calls
// a class of an assembly that may or may not be installed in the program's folder.
using System;
using System.IO;
using System.Reflection;

namespace HP.SupportFramework.Shared
{
    public static class DynamicInvoke
    {
        /// <summary>
        /// The arguments of the last call, with the values that ref and out parameters got.
        /// </summary>
        public static object[] LastParameterSet;

        /// <summary>
        /// Loads assemblyName from the program's folder and, with methodName null, makes className;
        /// otherwise calls methodName (on a new instance unless isStatic) and returns its result.
        /// Returns null where the assembly, class or method is not there.
        /// </summary>
        public static object Invoke(string assemblyName, string className, string methodName, object[] parameters, Type[] parameterTypes, bool isStatic)
        {
            LastParameterSet = parameters;
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName + ".dll");
            if (!File.Exists(file))
                return null;
            Type type = Assembly.LoadFrom(file).GetType(className);
            if (type == null)
                return null;
            if (methodName == null)
                return Activator.CreateInstance(type);
            MethodInfo method = parameterTypes == null ? type.GetMethod(methodName) : type.GetMethod(methodName, parameterTypes);
            if (method == null)
                return null;
            object target = method.IsStatic || isStatic ? null : Activator.CreateInstance(type);
            try
            {
                return method.Invoke(target, parameters);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}

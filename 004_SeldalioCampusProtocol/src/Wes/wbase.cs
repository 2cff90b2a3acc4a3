using System;
using Seldalio.Common.Tool;
using System.Reflection;

namespace Seldalio.Campus.Protocol.Wes
{
    public class wbase
    {
        public string url = "";
        public string name = "";
        public wbase()
        {
            name = Str.GetClassName(this.GetType().ToString());
        }
        /// <summary>
        /// Loads name + ".dll" and the type "Seldalio." + name, so the DLL and the type must both
        /// match the class name. Each call creates a new instance.
        /// </summary>
        public object RunMethod(string MethodName, object[] i_args)
        {
            Assembly asm = Assembly.LoadFrom(name+".dll");
            Type type = asm.GetType("Seldalio." + name);
            object inst = Activator.CreateInstance(type);
            MethodInfo method = type.GetMethod(MethodName);
            return method.Invoke(inst, i_args);
        }
    }
    
}

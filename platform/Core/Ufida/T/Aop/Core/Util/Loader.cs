/*
 * Parses a "Class, Assembly" string, loads the assembly from the folder's .dll when that file
 * exists or otherwise by name, resolves the class, and creates an instance with its parameterless
 * constructor.
 */
using System;
using System.IO;
using System.Reflection;

namespace Ufida.T.Aop.Core.Util
{
    /// <summary>Creates an object of a configured class, "Namespace.Class, Assembly", whose assembly lies in a folder.</summary>
    public static class Loader
    {
        public static object LoadObjectByType(string typeUrl, string folder)
        {
            string[] parts = typeUrl.Split(',');
            string file = Path.Combine(folder ?? string.Empty, parts.Length > 1 ? parts[1].Trim() + ".dll" : string.Empty);
            Assembly assembly = parts.Length < 2 ? null : File.Exists(file) ? Assembly.LoadFrom(file) : Assembly.Load(parts[1].Trim());
            // With no comma, Type.GetType resolves the class alone; throwOnError true turns a
            // missing class into an exception instead of null.
            Type type = assembly != null ? assembly.GetType(parts[0].Trim(), true) : Type.GetType(parts[0].Trim(), true);
            return Activator.CreateInstance(type);
        }
    }
}

/*
 * Finds the first concrete DTO type among the program's types whose full or short name equals
 * dtoName and returns a new instance of it, else null.
 */
using System;
using System.Linq;
using Ufida.T.EAP.Aop;

namespace Ufida.T.EAP.Domains
{
    /// <summary>按名称（类名或全名）新建程序里的 DTO</summary>
    public static class DTOObjectPool
    {
        public static DTO getDTOByName(string dtoName)
        {
            Type type = ServiceFactory.ProgramTypes().FirstOrDefault(t => typeof(DTO).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == dtoName || t.Name == dtoName));
            return type == null ? null : (DTO)Activator.CreateInstance(type);
        }
    }
}

// Stand-in for AjaxPro: the attributes that mark a class and its methods for the Ajax handler.
using System;

namespace AjaxPro
{
    public enum HttpSessionStateRequirement
    {
        None,
        Read,
        ReadWrite
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethodAttribute : Attribute
    {
        public AjaxMethodAttribute() { }

        public AjaxMethodAttribute(HttpSessionStateRequirement requireSessionState) { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AjaxNamespaceAttribute : Attribute
    {
        public AjaxNamespaceAttribute(string clientNamespace) { ClientNamespace = clientNamespace; }

        /// <summary>The name of the type's object in the client proxy.</summary>
        public string ClientNamespace { get; private set; }
    }
}

namespace AjaxPro
{
    /// <summary>Marks a method whose string arguments the handler checks for script injection; the handler here passes them on as they are.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxPreventInjectionAttribute : Attribute
    {
        public AjaxPreventInjectionAttribute(bool prevent) { }
    }
}

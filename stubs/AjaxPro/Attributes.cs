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
        public AjaxNamespaceAttribute(string clientNamespace) { }
    }
}

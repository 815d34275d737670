// Stand-in for Lanmeria.TP.Web.Http: marks a controller action as an API method (Web API routes it by name).
using System;

namespace Lanmeria.TP.Web.Http
{
    [AttributeUsage(AttributeTargets.Method)]
    public class TApiMethodAttribute : Attribute
    {
    }
}

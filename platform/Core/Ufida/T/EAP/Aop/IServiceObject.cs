/*
 * An empty interface: implementing it adds no members to a type.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Aop
{
    public interface IServiceObject
    {
    }
}

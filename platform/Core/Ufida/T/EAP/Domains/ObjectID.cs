/*
 * Hands out IDs for new objects as fresh random GUIDs.
 */
using System;

namespace Ufida.T.EAP.Domains
{
    /// <summary>新对象的 ID</summary>
    public static class ObjectID
    {
        public static Guid NewObjectID()
        {
            return Guid.NewGuid();
        }
    }
}

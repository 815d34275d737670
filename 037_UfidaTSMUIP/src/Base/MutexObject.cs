/*
 * Pairs a Boolean result with an untyped data object in one value.
 */
using System;

namespace Ufida.T.SM.UIP.Base
{
    struct MutexObject
    {
        public Boolean result;
        public Object data;
    }
}

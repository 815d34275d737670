/*
 * Builds a RestException whose message is resource text. The one-argument form finds the file from
 * the key's prefix, and the other forms use the given file. The error code equals the key unless
 * it is passed separately.
 */
using System;

namespace Ufida.T.EAP.Rest
{
    public class ResxRestException : RestException
    {
        public ResxRestException(string resxKey)
            : base(resxKey, ResxHelper.GetResxValue(resxKey), null)
        {
        }

        public ResxRestException(string resxKey, string resxFileName)
            : this(resxKey, resxFileName, null)
        {
        }

        public ResxRestException(string resxKey, string resxFileName, Exception innerException)
            : this(resxKey, resxKey, resxFileName, innerException)
        {
        }

        public ResxRestException(string errorCode, string resxKey, string resxFileName, Exception innerException)
            : base(errorCode, ResxHelper.GetResxValue(resxFileName, resxKey), innerException)
        {

        }
    }
}

using System;

namespace Ufida.T.PW.Interface
{
    /// <summary>The piece-wage module's options (answered by the service stand-in: no start date).</summary>
    public interface IPWOption
    {
        DateTime GetSystemBeginDateTime();
    }
}

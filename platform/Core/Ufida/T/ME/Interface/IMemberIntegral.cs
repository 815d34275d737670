using System;
using System.Collections.Generic;

namespace Ufida.T.ME.Interface
{
    public interface IMemberIntegral
    {
    }
}

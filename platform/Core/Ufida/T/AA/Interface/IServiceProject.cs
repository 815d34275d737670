using System;
using System.Collections.Generic;

namespace Ufida.T.AA.Interface
{
    public interface IServiceProject
    {
    }
}

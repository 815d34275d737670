using System;
using System.Collections.Generic;

namespace Ufida.T.ME.Interface
{
    public interface IIntegralForGiftSetting
    {
        System.Collections.IList FindList(string selectedFields, string whereOql);
    }
}

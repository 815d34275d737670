// Stand-in (037): platform types of Ufida.T.EAP.PrintSetting.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.PrintSetting.Interface
{
    public interface IPrintSetting
    {
        System.Data.DataTable GetPrintSetTable();
        void SavePrintSets(List<Ufida.T.EAP.PrintSetting.DTO.PrintSettingDTO> dtos);
    }
}

/*
 * Bank account contract: fetch by ID, read a UFTable or a list by condition, list by selected
 * fields and condition, and create.
 */
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Data;
using System;
using System.Collections.Generic;

namespace Ufida.T.AA.Interface
{
    public interface IBankAccountService
    {
        BankAccountDTO FindById(object id);
        UFTable FindTable(string whereOql);
        System.Collections.IList FindList(string whereOql);
        System.Collections.IList FindList(string selectFields, string where);
        void Create(BankAccountDTO dto);
    }
}

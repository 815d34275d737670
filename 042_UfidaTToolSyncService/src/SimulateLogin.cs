/*
 * Implements ISimulateLogin by passing the account number, user name, admin password and login
 * date to SimulateLoginHelper.SimulateLogin and returning its result.
 */
using System;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.Interface;
namespace Ufida.T.Tool.Sync.Service
{
   public class SimulateLogin: ISimulateLogin
    {
       public bool Simulatelogin(string cAcc_Num, string userName, string AdminPwd, DateTime loginDate)
       { 
           return SimulateLoginHelper.SimulateLogin(cAcc_Num,userName,AdminPwd, loginDate);
       }
    }
}

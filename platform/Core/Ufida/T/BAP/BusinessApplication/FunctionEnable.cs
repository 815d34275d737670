using System.Collections.Generic;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.BAP.BusinessApplication.FunctionEnable
{
    /// <summary>功能启用的操作：启用或停用一项功能时调用，要改数据的语句交给 SetOptionOperatorSql</summary>
    public abstract class AbstractFunctionEnableOperator
    {
        internal readonly List<string> OptionOperatorSqls = new List<string>();

        public abstract void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus);

        public void SetOptionOperatorSql(string sql)
        {
            OptionOperatorSqls.Add(sql);
        }
    }

    /// <summary>启用或停用一项功能：每个功能启用操作 Operate，再把它们交来的语句在当前账套库的一个事务里执行</summary>
    public static class FunctionEnableDispatcher
    {
        public static void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            List<string> sqls = new List<string>();
            foreach (AbstractFunctionEnableOperator o in Plugins.Of<AbstractFunctionEnableOperator>())
            {
                o.Operate(accountInfoDTO, dataStatus);
                sqls.AddRange(o.OptionOperatorSqls);
            }
            DBSession session = DBSessionFactory.getDBSession();
            session.beginTransaction();
            try
            {
                foreach (string sql in sqls) session.executeNonQuery(sql);
                session.commit();
            }
            finally
            {
                session.close();
            }
        }
    }
}

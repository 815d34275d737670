using Ufida.T.EAP.Dal;
using System;
using System.Collections.Generic;
namespace Ufida.T.EAP.Print.BE
{
    public class PrintCountBE
    {
        public static void UpdatePrintCount(string tableName, List<string> ids,int printCount)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            try
            {
                string condition = string.Join(",", ids);
                string sql =string.Format(@"begin   
                exec('update {0} set PrintCount=ISNULL(PrintCount,0)+{2} where id in ({1});');
                    end", tableName,condition,printCount);
                session.beginTransaction();
                session.executeNonQuery(sql);
                session.commit();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                session.rollback();
                session.close();
            }
        }

        public static int GetMaxPrintCountFromVoucherIds(string tableName, List<string> ids)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            try
            {
                string condition = string.Join(",", ids);
                string sql = string.Format(@"select max(PrintCount) from {0} where id in ({1})",tableName, condition);
                session.beginTransaction();
                object maxPrintCountObj= session.findValue(sql);
                int printCount = -1;
                if (maxPrintCountObj == null || string.IsNullOrEmpty(maxPrintCountObj.ToString()))
                {
                    printCount = 0;
                }
                else if(!int.TryParse(maxPrintCountObj.ToString(),out printCount))
                {
                    printCount = 0;
                }
                session.commit();
                return printCount;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                session.rollback();
                session.close();
            }
        }


        public static int GetMinPrintCountFromVoucherIds(string tableName, List<string> ids)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            try
            {
                string condition = string.Join(",", ids);
                string sql = string.Format(@"select min(PrintCount) from {0} where id in ({1})", tableName, condition);
                session.beginTransaction();
                object maxPrintCountObj = session.findValue(sql);
                int printCount = -1;
                if (maxPrintCountObj == null || string.IsNullOrEmpty(maxPrintCountObj.ToString()))
                {
                    printCount = 0;
                }
                else 
                {
                    printCount = int.Parse(maxPrintCountObj.ToString());    
                }
                session.commit();
                return printCount;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                session.rollback();
                session.close();
            }
        }
    }
}

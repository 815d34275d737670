using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Interface.BasicInfo
{
    /// <summary>
    /// A list's page size, kept per user and grid in the account's EAP_Finddata (paramName GridPageSize, funcName the grid,
    /// key the user, paramValue the size): the page shows the size last chosen, else its default.
    /// </summary>
    public class FindDataService : IFindDataService
    {
        public int GetGridPageSizeParam(string userId, string gridName, int defaultPageSize)
        {
            object size = DBSessionFactory.getDBSession().findValue("select paramValue from EAP_Finddata where paramName='GridPageSize' and funcName=@grid and [key]=@user",
                new SqlParameter("@grid", gridName), new SqlParameter("@user", userId));
            return size == null || size is DBNull ? defaultPageSize : Convert.ToInt32(size);
        }

        public void UpdateGridPageSizeParam(string userId, string gridName, int pageSize)
        {
            DBSession session = DBSessionFactory.getDBSession();
            SqlParameter[] args = { new SqlParameter("@grid", gridName), new SqlParameter("@user", userId), new SqlParameter("@size", pageSize.ToString()) };
            if (session.executeNonQuery("update EAP_Finddata set paramValue=@size where paramName='GridPageSize' and funcName=@grid and [key]=@user", args) == 0)
                session.executeNonQuery("insert into EAP_Finddata(paramName,funcName,[key],paramValue) values('GridPageSize',@grid,@user,@size)", args);
        }
    }
}

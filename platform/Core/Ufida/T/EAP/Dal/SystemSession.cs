using System;

namespace Ufida.T.EAP.Dal
{
    /// <summary>Work on the system data source in a session of its own (the user-controlled one), closed after.</summary>
    public static class SystemSession
    {
        public static T Run<T>(Func<DBSession, T> action)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession(DBSessionFactory.SystemDataSource);
            try
            {
                return action(session);
            }
            finally
            {
                session.close();
            }
        }
    }
}

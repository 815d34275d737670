/*
 * Moves workflow data from one user to another and checks where a user appears. Each static method
 * opens its own DBSession, runs one parameterized statement and closes the session in finally; the
 * logger is the only shared state. The two update methods run inside a transaction and, on an
 * exception, roll back, log a warning and return false. The check methods log a warning and return
 * -1 on an exception. Performer rows store the user ID as text, so those queries convert the int
 * parameter with Convert(varchar, ...) and match only rows with DepartmentId 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dal.DbHelper;
using Ufida.T.EAP.DBLayer.Common;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.WF.DTO;
using System.Data.SqlClient;

namespace Ufida.T.EAP.WF.BE
{
    public class WFBatchReplaceBE
    {
        /// <summary>
        /// Shared by all methods; each caught exception is written here as a warning with its
        /// message and stack trace.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("WFBacthReplace");

        /// <summary>
        /// 根据UserID，更新角色中含有UserID的相关角色
        /// </summary>
        /// <param name="userID">原用户ID</param>
        /// <param name="newUserID">需要替换成的新用户ID</param>
        /// <returns>是否成功替换原用户ID</returns>
        public static bool UpdatePerformer(int userID, int newUserID)
        {
            DBSession session = null;
            try
            {
                // PerformerValue is compared and written as text, so user 15 matches the value
                // '15'. Rows with a nonzero DepartmentId are left unchanged.
                string sql = "update eap_wfperformer set PerformerValue = Convert(varchar,@newUserID) where PerformerValue=Convert(varchar,@userID) and DepartmentId=0";
                SqlParameter[] parameters = new[] { 
                    new SqlParameter("@userID", userID),
                    new SqlParameter("@newUserID", newUserID)
                }; 
                // The session stays null if getDBSession throws, which is why both catch and
                // finally check it before use.
                session = DBSessionFactory.getDBSession();
                session.beginTransaction();
                session.executeNonQuery(sql,parameters);
                session.commit();
            }
            catch (Exception ex)
            {
                if (session != null)
                {
                    // Undoes the update before false is returned.
                    session.rollback();
                }
                log.Warn(ex.Message + "," + ex.StackTrace);
                return false;
            }
            finally
            {
                if (session != null)
                {
                    session.close();
                }
            }
            return true;
        }

        /// <summary>
        /// 根据UserID，更新还未处理的任务(TaskStatus=0)中相关的用户信息
        /// </summary>
        /// <param name="userID">原用户ID</param>
        /// <param name="newUserID">需要替换成的新用户ID</param>
        /// <returns>是否成功更新任务</returns>
        public static bool UpdateTask(int userID, int newUserID)
        {
            DBSession session = null;
            try
            {
                // Only tasks with TaskStatus 0 move to the new user. Tasks in any other status
                // keep the old UserID.
                string sql = "update eap_wftask set UserID = @newUserID where UserID = @userID and TaskStatus = 0";
                SqlParameter[] parameters = new[] { 
                    new SqlParameter("@userID", userID),
                    new SqlParameter("@newUserID", newUserID)
                };
                session = DBSessionFactory.getDBSession();
                session.beginTransaction();
                session.executeNonQuery(sql,parameters);
                session.commit();
            }
            catch (Exception ex)
            {
                if (session != null)
                {
                    session.rollback();
                }
                log.Warn(ex.Message + "," + ex.StackTrace);
                return false;
            }
            finally
            {
                if (session != null)
                {
                    session.close();
                }
            }
            return true;
        }

        /// <summary>
        /// 检查当前用户是否在任务中存在。
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <returns>0:用户不存在任务中，＞0：任务中存在该用户</returns>
        public static int CheckUserInTask(int userID)
        {
            int rt = 0;
            DBSession session = null;
            try
            {
                string sql = "select  UserID from eap_wftask where UserID=@userID and TaskStatus=0";
                SqlParameter[] parameters = new[] { 
                    new SqlParameter("@userID", userID)
                };
                session = DBSessionFactory.getDBSession();
                // executeScalar returns the first column of the first matching row, which is the
                // UserID itself, so user 15 with open tasks yields 15. Any exception yields -1.
                rt = Convert.ToInt32(session.executeScalar(sql, parameters));
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message + "," + ex.StackTrace);
                rt = -1;
            }
            finally
            {
                if (session != null)
                {
                    session.close();
                }
            }
            return rt;
        }

        /// <summary>
        /// 检查当前用户是否在角色重存在。
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <returns>0:用户不存在任务中，＞0：任务中存在该用户</returns>
        public static int CheckUserInPerformer(int userID)
        {
            int rt = 0;
            DBSession session = null;
            try
            {
               // Uses the same text comparison and DepartmentId filter as UpdatePerformer, so it
               // finds the same rows that method would change.
               string sql = "select  PerformerValue from eap_wfperformer where PerformerValue = Convert(varchar,@userID) and DepartmentId=0";
                 SqlParameter[] parameters = new[] { 
                    new SqlParameter("@userID", userID)
                };
                session = DBSessionFactory.getDBSession();
                rt = Convert.ToInt32(session.executeScalar(sql, parameters));
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message + "," + ex.StackTrace);
                rt = -1;
            }
            finally
            {
                if (session != null)
                {
                    session.close();
                }
            }
            return rt;
        }

        /// <summary>
        /// 检查当前的User是否存在
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <returns>0:用户不存在，＞0：用户存在</returns>
        public static int CheckUser(int userID)
        {
            int rt = 0;
            DBSession session = null;
            try
            {
                string sql = "select id from EAP_User where id=@userID";
                SqlParameter[] parameters = new[] { 
                    new SqlParameter("@userID", userID)
                };
                session = DBSessionFactory.getDBSession();
                // When the user exists the result is the user's own ID; any exception yields -1.
                rt = Convert.ToInt32(session.executeScalar(sql, parameters));
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message + "," + ex.StackTrace);
                rt = -1;
            }
            finally
            {
                if (session != null)
                {
                    session.close();
                }
            }
            return rt;
        }

        /// <summary>
        /// 获取UserID
        /// </summary>
        /// <param name="name">需要替换的用户</param>
        /// <returns>-1：刷新失败，0：用户不存在，＞0：UserID</returns>
        public static int GetUserID(string name)
        {
            int rt = 0;
            DBSession session = null;
            try
            {
                // When several users share the name, the value comes from whichever row the
                // database returns first.
                string sql = "select id from EAP_User where name=@name";
                SqlParameter[] parameters = new[] { 
                    new SqlParameter("@name", name)
                };
                session = DBSessionFactory.getDBSession();
                rt = Convert.ToInt32(session.executeScalar(sql, parameters));
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message + "," + ex.StackTrace);
                rt = -1;
            }
            finally
            {
                if (session != null)
                {
                    session.close();
                }
            }
            return rt;
        }

        /// <summary>
        /// 获取用户相关任务中的bizCode列表
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <returns>相关bizCode列表</returns>
        public static List<string> GetBizCodes(int userID)
        {
            List<string> rt = new List<string>();
            DBSession session = null;
            try
            {
                // Returns the distinct BizCodes of solutions that have a node naming this user as
                // performer with DepartmentId 0.
                string sql = @"select distinct a.BizCode from eap_wfsolution a
                            inner join eap_wfnode b on a.id = b.SolutionID
                            inner join eap_wfperformer c on c.NodeID = b.id
                            where PerformerValue = Convert(varchar, @userID) and DepartmentId = 0";
                SqlParameter[] parameters = new[] { 
                    new SqlParameter("@userID", userID)
                };
                session = DBSessionFactory.getDBSession();
                using (var reader = session.getReader(sql, parameters))
                {
                    while (reader.Read())
                    {
                        rt.Add(reader["BizCode"].ToString());
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                // After a failure, the codes read so far are still returned, so an empty list can
                // mean either no match or an error.
                log.Warn(ex.Message + "," + ex.StackTrace);
            }
            finally
            {
                if (session != null)
                {
                    session.close();
                }
            }
            return rt;
        }
    }
}

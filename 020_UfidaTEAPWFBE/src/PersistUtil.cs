/*
 * Gives the workflow classes static shortcuts for data access. DTO queries, ID lookups, inserts,
 * updates, deletes and counts each go through a new NewDTOPersister. Raw SQL goes through a
 * DBSession from DBSessionFactory, which is closed before the method returns. The query methods
 * pack the where text and the dependency depth into an OqlCommand, and the shorter overloads pass
 * a depth of 0. No state is kept between calls, so calls can come in any order. EscapeSqlValue is
 * the helper the other classes call before putting a value inside a quoted SQL literal.
 */
using System;
using System.Collections;
using System.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dal.DbHelper;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.WF.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    public static class PersistUtil
    {
        /// <summary>
        /// 推出满足条件的dto。不包括引用依赖的dto，不包括items依赖的dto，不包括collection依赖的dto。
        /// </summary>
        /// <param name="dto">初始dto类型。</param>
        /// <param name="whereSql">Where条件sql。</param>
        /// <param name="standLevel">查找出的依赖dto的深度。</param>
        /// <returns>满足条件的dto列表。</returns>
        public static IList GetDTOList(DTO dto, string whereSql, int standLevel)
        {
            // A new persister is made per call, so nothing carries over between queries. The where
            // text and the depth reach it together in one OqlCommand.
            NewDTOPersister p = new NewDTOPersister();
            OqlCommand cmd = new OqlCommand();
            cmd.WhereOql = whereSql;
            cmd.StandardLevel = standLevel;
            return p.Search(dto, cmd);
        }

        /// <summary>
        /// 通过DataTable获取List
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="whereSql"></param>
        /// <param name="standLevel"></param>
        /// <returns></returns>
        public static IList GetDTOList_New(DTO dto, string whereSql, int standLevel)
        {
            NewDTOPersister p = new NewDTOPersister();
            OqlCommand cmd = new OqlCommand();
            cmd.WhereOql = whereSql;
            cmd.StandardLevel = standLevel;
            // Searches into a table result first, then converts that result to DTOs, passing the
            // same depth again to the conversion step.
            return p.SearchTable(dto, cmd).getDTOs(dto, standLevel);
        }

        /// <summary>
        /// 根据条件取memory中的DTO数组。不包括引用依赖的DTO，不包括items依赖的DTO，不包括collection依赖的DTO。
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public static IList GetDTOList(DTO dto, string whereSql)
        {
            // Delegates with depth 0, so callers that need dependent DTOs loaded must use the
            // overload that takes a depth.
            return GetDTOList(dto, whereSql, 0);
        }

        /// <summary>
        /// 通过ID取DTO实体
        /// </summary>
        /// <param name="dto">初始dto类型。</param>
        /// <param name="id">dto。</param>
        /// <returns>DTO。</returns>
        public static DTO GetDTOByID(DTO dto, object id)
        {
            NewDTOPersister p = new NewDTOPersister();
            // Uses the persister's ID search that takes no OqlCommand, so no depth is set here.
            return p.SearchByID(dto, id);
        }

        /// <summary>
        /// 通过ID取DTO实体
        /// </summary>
        /// <param name="dto">初始dto类型。</param>
        /// <param name="id">dto。</param>
        /// <param name="standLevel">查找出的依赖dto的深度。</param>
        /// <returns></returns>
        public static DTO GetDTOByID(DTO dto, object id, int standLevel)
        {
            NewDTOPersister p = new NewDTOPersister();
            OqlCommand cmd = new OqlCommand();
            // Only the depth is set and no where text is given, so the ID alone selects the row.
            cmd.StandardLevel = standLevel;
            return p.SearchByID(dto, id, cmd);
        }

        /// <summary>
        /// 获得满足条件的第一个DTO。
        /// </summary>
        /// <param name="dto">初始dto类型。</param>
        /// <param name="whereSql">Where条件sql。</param>
        /// <param name="standLevel">查找出的依赖dto的深度。</param>
        /// <returns>DTO。</returns>
        public static DTO GetFirst(DTO dto, string whereSql, int standLevel)
        {
            NewDTOPersister p = new NewDTOPersister();
            int count;
            OqlCommand cmd = new OqlCommand();
            cmd.WhereOql = whereSql;
            cmd.StandardLevel = standLevel;
            // The persister also reports a count through its out parameter. That count is
            // discarded here and only the first DTO is returned.
            return p.GetFirst(out count, dto, cmd);
        }

        /// <summary>
        /// 查找满足条件的一个DTO实体
        /// </summary>
        /// <param name="dto">查找的目标对象类型。</param>
        /// <param name="whereSql">where条件</param>
        /// <returns>满足条件的第一个DTO。</returns>
        public static DTO GetFirst(DTO dto, string whereSql)
        {
            return GetFirst(dto, whereSql, 0);
        }

        public static bool ExecuteSql(string sql)
        {
            DBSession session = DBSessionFactory.getDBSession();
            // Any exception from the statement becomes a false result instead of propagating. The
            // finally block closes the session on both paths.
            try
            {
                session.executeNonQuery(sql);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                session.close();
            }
        }

        public static bool ExecuteSql(string dataSource, string sql)
        {
            // Same flow as ExecuteSql(sql), except the session belongs to the named data source.
            DBSession session = DBSessionFactory.getDBSession(dataSource);
            try
            {
                session.executeNonQuery(sql);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                session.close();
            }
        }

        public static bool ExecuteUserCtrlTranSql(string sql)
        {
            // Uses the user-controlled transaction session and wraps the statement in an explicit
            // begin and commit. On any exception the transaction is rolled back before false is
            // returned, so a failed statement is not committed.
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            try
            {
                session.beginTransaction();
                session.executeNonQuery(sql);
                session.commit();
                return true;
            }
            catch (Exception)
            {
                session.rollback();
                return false;
            }
            finally
            {
                session.close();
            }
        }

        public static DataTable GetDataTable(string sql)
        {
            DataTable dt = null;
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                dt = session.findDataTable(sql);

            }
            catch
            {
                // Rethrows with the original stack, so callers see the database exception
                // unchanged. The finally block still closes the session.
                throw;
            }
            finally
            {
                session.close();
            }
            return dt;
        }

        public static DataTable GetDataTable(string dataSource, string sql)
        {
            DataTable dt = null;
            // Same as GetDataTable(sql), but the session comes from the named data source.
            DBSession session = DBSessionFactory.getDBSession(dataSource);
            try
            {
                dt = session.findDataTable(sql);
            }
            catch
            {
                throw;
            }
            finally
            {
                session.close();
            }
            return dt;
        }

        public static bool Save(DTO dto)
        {
            NewDTOPersister p = new NewDTOPersister();
            p.Create(dto);
            // Returns true whenever Create does not throw. A failure reaches the caller as an
            // exception, not as false.
            return true;
        }

        public static bool Update(DTO dto)
        {
            NewDTOPersister p = new NewDTOPersister();
            p.Update(dto);
            // As with Save, true only means Update did not throw.
            return true;
        }

        public static bool Delete(DTO dto)
        {
            NewDTOPersister p = new NewDTOPersister();
            p.Delete(dto);
            // As with Save, true only means Delete did not throw.
            return true;
        }

        public static int GetCount(DTO dto, string whereOql)
        {
            NewDTOPersister p = new NewDTOPersister();
            // Counts the DTOs that match the OQL where text. WFInProcessBE compares this count
            // with 0 to decide whether a document is in process.
            return p.GetCount(dto, whereOql);
        }

        /// <summary>
        /// 通过cmd获取sql语句
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static string GetSql(DTO dto, OqlCommand cmd)
        {
            NewDTOPersister p = new NewDTOPersister();
            // Returns the SQL the persister would build for this command, without running it.
            return p.GetSearchSql(dto, cmd);
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号。
        /// </summary>
        /// <param name="value">原始值。</param>
        /// <returns>转义后的字符串，值为null时返回null。</returns>
        internal static string EscapeSqlValue(object value)
        {
            // A null value stays null. Concatenated into N'...', that null becomes an empty
            // literal N''.
            if (value == null)
            {
                return null;
            }
            // Doubles every single quote so the text can sit inside a quoted SQL literal; for
            // example, ab'c becomes ab''c. ToString runs first, so numbers and other objects are
            // escaped as their default text.
            return value.ToString().Replace("'", "''");
        }
    }
}

/*
 * Queries print directories. Three GetDirs overloads search PrintDirDTO through NewDTOPersister
 * with an OQL condition. The fourth reads eap_printdir with SQL, through the templates that point
 * to each directory. The IEntity methods throw NotImplementedException.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Print.DTO;
namespace Ufida.T.EAP.Print.BE
{
    public class PrintDirBE:PrintDirDTO, Ufida.T.EAP.DataStruct.Entity.IEntity
    {
        public void Create()
        {
            throw new NotImplementedException();
        }

        public void Delete()
        {
            throw new NotImplementedException();
        }

        public void Load()
        {
            throw new NotImplementedException();
        }

        public void Update()
        {
            throw new NotImplementedException();
        }

        public UFTable GetDirs()
        {
            Ufida.T.EAP.Domains.DTO dto = new PrintDirDTO();
         
         
            DTOPersister persister = new NewDTOPersister();
            return persister.SearchTable(dto,new OqlCommand());
        }

        /// <summary>
        /// 按方案类型获取目录
        /// </summary>
        /// <param name="type">自定义结果的数据类型 type 0:报表打印 1：条码</param>
        public UFTable GetDirs(int type)
        {
            // Only type 1 selects rows with SolutionType not null. 0 and any other value keep
            // SolutionType is null.
            string condition = "SolutionType is null";
            if (type == 1)
            {
                condition = "SolutionType is not null";
            }
            Ufida.T.EAP.Domains.DTO dto = new PrintDirDTO();


            DTOPersister persister = new NewDTOPersister();
            return persister.SearchTable(dto, new OqlCommand(string.Empty, condition));
        }

        public UFTable GetDirs(string name)
        {
            // Exact name match with quotes doubled; name must not be null, because Replace runs on
            // it.
            string condition = "PrintDirDTO.name='" + (name.Replace("'", "''")) + "'";
            Ufida.T.EAP.Domains.DTO dto = new PrintDirDTO();


            DTOPersister persister = new NewDTOPersister();
            return persister.SearchTable(dto, new OqlCommand(string.Empty, condition));
        }

        /// <summary>
        /// 通过模板名，模板ID获取对应的目录
        /// </summary>
        /// <param name="templateName">模板名</param>
        /// <param name="templateID">模板ID</param>
        /// <returns>目录DataTable</returns>
        public UFTable GetDirs(string templateName,string templateID)
        {
            // 1=1 lets each optional filter be appended with " and ". With both arguments empty,
            // every directory referenced by any template comes back.
            string where = "1=1";
            // templateName is matched with LIKE '%...%', so a %, _ or [ in it acts as a pattern
            // character. templateID is matched exactly.
            if (!string.IsNullOrEmpty(templateName))
            {
                where += " and "+"name like '%"+templateName.Replace("'", "''")+"%'";
            }
            if (!string.IsNullOrEmpty(templateID))
            {
                where += " and "+"id ='" + templateID.Replace("'", "''")+"'";
            }
            // distinct IdPrintDir lists each directory once, however many templates match.
            string sql = "select * from eap_printdir where id in (select distinct IdPrintDir from eap_printtemplate where "+where+")";
            return DBSessionFactory.getDBSession().findTable(sql);
        }
    }
}

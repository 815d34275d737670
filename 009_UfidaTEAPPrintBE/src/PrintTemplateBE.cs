/*
 * Reads one template's templateType from eap_printtemplate by id. The IEntity methods throw
 * NotImplementedException.
 */
using System;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Entity;

namespace Ufida.T.EAP.Print.BE
{
    public class PrintTemplateBE : PrintTemplateDTO,IEntity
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


        /// <summary>
        /// 获取模板对象的类型
        /// </summary>
        public string GettemplateType(string templateid)
        {
            // A null or empty id returns null without querying, and null also comes back whenever
            // findValue returns null.
            if (string.IsNullOrEmpty(templateid))
            {
                return null;
            }
            string templatetype = null;
            // Doubling quotes keeps the id inside one literal.
            string sql = "select templateType from eap_printtemplate where id='" + templateid.Replace("'", "''") + "'";
            object value = DBSessionFactory.getDBSession().findValue(sql);
            if(value != null)
            {
                templatetype = value.ToString();
            }
            return templatetype;
        }
    }
}

/*
 * Gives the next voucher number for a voucher type and period. It reads the largest code in GL_Doc
 * as an integer and adds one.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.AA.FI.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.GL.DTO.GLDoc;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.GL.BE
{
    /// <summary>Stand-in: 总账公共方法，只有同步工具所调的取新凭证号</summary>
    public static class GLCommonHelper
    {
        /// <summary>该凭证类别该期间的下一个凭证号(最大号加一，四位)</summary>
        public static string GetNewCode(DocDTO dto, DocTypeDTO docType, PeriodDTO period)
        {
            object max = DBSessionFactory.getDBSession().executeScalar("select max(cast(code as integer)) from GL_Doc where iddoctype=@t and idperiod=@p",
                new SqlParameter("@t", docType.ID), new SqlParameter("@p", period.ID));
            // With no voucher yet, max is DBNull and counts as 0, so the first code is 0001. A max
            // of 41 gives 0042, and 9999 gives 10000, because the format only pads.
            return (Convert.ToInt32(max == DBNull.Value ? 0 : max) + 1).ToString("0000");
        }
    }
}

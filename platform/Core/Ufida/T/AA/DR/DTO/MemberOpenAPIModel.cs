/*
 * A paged result: Data holds the page's content as an object, alongside the total count, page
 * count, page size and page number.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberOpenAPIModel : Ufida.T.EAP.Domains.DTO
    {
        public object Data { get; set; }
        public int TotalCount { get; set; }
        public int TotalPage { get; set; }
        public int PageSize { get; set; }
        public int PageNum { get; set; }
    }
}

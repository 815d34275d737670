using System;

namespace Ufida.T.ME.DTO.MemberMBDTO
{
    /// <summary>A board's detail rows with their column titles.</summary>
    [Serializable]
    public class ReturnDetailsEntity
    {
        public object Data { get; set; }
        public object Columns { get; set; }
        public object Hiddens { get; set; }
    }
}

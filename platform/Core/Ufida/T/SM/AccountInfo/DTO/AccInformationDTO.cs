namespace Ufida.T.SM.AccountInfo.DTO
{
    /// <summary>账套的一个选项（名与值）。</summary>
    public class AccInformationDTO
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

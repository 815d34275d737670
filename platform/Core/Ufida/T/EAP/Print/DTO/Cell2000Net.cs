namespace Ufida.T.EAP.Print.DTO
{
    /// <summary>旧格式（Cell）报表模板的对象形式。</summary>
    public class Cell2000Net
    {
    }
}

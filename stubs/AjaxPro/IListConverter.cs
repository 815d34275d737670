// Stand-in for AjaxPro: the list converter, writing a list as a JSON array.
namespace AjaxPro
{
    public class IListConverter
    {
        public string Serialize(object o)
        {
            return JavaScriptSerializer.Serialize(o);
        }
    }
}

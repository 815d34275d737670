/// <summary>
/// Holds a result code and message and prints them as "code:…;msg:…;", with null shown as empty.
/// </summary>
public class InvoiceResultObject
{
    public string code;     // 返回结果码

    public string msg;      // 返回结果值

    public override string ToString()
    {
        return string.Format("code:{0};msg:{1};", code ?? string.Empty, msg ?? string.Empty);
    }
}

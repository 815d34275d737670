/*
 * Internal contract for turning an object into a string.
 */
namespace Ufida.T.UIP.Util
{
    internal interface IConverter
    {
        string Serialize(object obj);
    }
}

/*
 * Declares a call that turns a cell file's bytes into a Cell2000Net object.
 */
using Ufida.T.EAP.Print.DTO;

namespace Ufida.T.EAP.Print.Interface
{
    /// <summary>打印服务。</summary>
    public interface IBillOneService
    {
        Cell2000Net CellFileBinaryToObject(byte[] cellFile);
    }
}

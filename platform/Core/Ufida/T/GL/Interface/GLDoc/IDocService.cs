/*
 * Voucher service contract: list vouchers by select fields and a condition, and create a voucher
 * with all its parts.
 */
using System.Collections;
using Ufida.T.GL.DTO.GLDoc;

namespace Ufida.T.GL.Interface.GLDoc
{
    /// <summary>凭证服务</summary>
    public interface IDocService
    {
        IList FindList(string selectFields, string where);
        void Create(DocDTO dto);
    }
}

namespace Ufida.T.GL.Interface { internal static class NamespaceMarker { } }

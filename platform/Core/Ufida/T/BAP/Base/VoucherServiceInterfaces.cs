using System.Collections;
using Ufida.T.EAP.Data;

namespace Ufida.T.BAP.Base
{
    // 单据服务声明实现的平台接口：平台按它们找服务（打印次数、单据查找、实体服务）；所调成员都在各自的服务接口上。
    public interface IEntityService<T> { }

    public interface IVoucherService<T> { }

    public interface IPrintCount<T> { }

    public interface IVoucherFindService<T> { }

    /// <summary>消息中心取单据数据</summary>
    public interface IVoucherBuildData
    {
        IList GetDTOList(string whereOql);
        UFTable GetMessageTable(string selectFields, string whereOql);
    }
}

namespace Ufida.T.BAP.Base.MessageCenter.Interface
{
    /// <summary>消息中心交来的消息（首个参数为单据 ID）</summary>
    public interface IBuildData
    {
        void Receive(object[] paras);
    }
}

namespace Ufida.T.BAP.Base
{
    /// <summary>
    /// 单据服务声明实现的平台接口（059 的规则设置服务）。不放在 platform/Core：那里另有 Ufida.T.EAP.Interface.IEntityFindService&lt;T&gt;，
    /// 同时引用两个命名空间的代码（022、050）会有歧义。
    /// </summary>
    public interface IEntityFindService<T> { }
}

/*
 * A controller receives the view through Run and decides from it how the template output is shown.
 */
using Ufida.T.UIP.ViewManager;

namespace Ufida.T.UIP.Interface
{
    /// <summary>
    /// 作用：模板控制器，输入参数，决定具体的输出显示方式
    /// 场合：所有的模板均会用到，解析输入视图，实现类根据输入视图来判断是哪种业务数据
    /// 实现方式：模板会传递此视图，具体的实现类可以从中取出参数而进行相应的操作
    /// </summary>
    public interface ITemplateController
    {
        void Run(View v);
    }
}

/*
 * Minimal base for views created by the message factory. Run does nothing unless a subclass
 * overrides it. OperateActionHandle passes an action to the OperateAction subscribers and does
 * nothing when none are attached.
 */
using System;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.MVC;
using Ufida.T.EAP.Domains;


namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// 集团消息中心的基类(为了用工厂创建集团消息中心的各个节点添加的类，尽量保持简单)
    /// </summary>
    public class MessageViewBase : ITView
    {
        private EventHandler<ActionEventArgs> operateAction;

        public event EventHandler<ActionEventArgs> OperateAction
        {
            add { operateAction += value; }
            remove { operateAction -= value; }
        }

        public virtual void Run(RequestContext requestContext)
        {
             
        }

        protected void OperateActionHandle(object sender, ActionEventArgs e)
        {
            if (this.operateAction != null)
            {
                operateAction.Invoke(sender, e);
            }
        }
    }
}

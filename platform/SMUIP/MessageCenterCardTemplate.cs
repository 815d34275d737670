using Ufida.T.EAP.Aop;

namespace Ufida.T.SM.UIP
{
    // The missing pieces of the message-rule card pages (compiled into 037): the rule of an id, through the
    // rule's service (I) the page is made for.
    public abstract partial class MessageCenterCardTemplate<I, M>
    {
        protected M GetDTOByID(string id)
        {
            return (M)((dynamic)ServiceFactory.getService<I>()).FindById(id);
        }
    }

    public abstract partial class MessageViewBase<I, M>
    {
        protected M GetDTOByID(string id)
        {
            return (M)((dynamic)ServiceFactory.getService<I>()).FindById(id);
        }
    }
}

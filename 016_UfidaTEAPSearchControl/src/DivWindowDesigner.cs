/*
 * A container designer that keeps the DivDialog it is given in a field and otherwise leaves
 * initialization and design-time HTML to ContainerControlDesigner.
 */
using System.Web.UI.Design;

namespace Ufida.T.EAP.SearchControl
{
    public class DivWindowDesigner : ContainerControlDesigner
    {
        private DivDialog dialog;

        public override void Initialize(System.ComponentModel.IComponent component)
        {
            dialog = component as DivDialog;
            base.Initialize(component);
        }

        public override string GetDesignTimeHtml()
        {
            return base.GetDesignTimeHtml();
        }
    }
}

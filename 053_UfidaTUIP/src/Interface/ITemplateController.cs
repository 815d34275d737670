/*
 * Runs a template against a given View.
 */
using Ufida.T.UIP.ViewManager;

namespace Ufida.T.UIP.Interface
{
    public interface ITemplateController
    {
        void Run(View v);
    }
}

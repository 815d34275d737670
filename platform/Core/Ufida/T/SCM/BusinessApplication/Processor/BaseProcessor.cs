/*
 * Base for supply-chain processors that keep their named arguments in a dictionary, stored as
 * given, and do their work in Execute.
 */
using System.Collections.Generic;

namespace Ufida.T.SCM.BusinessApplication.Processor
{
    /// <summary>供应链单据处理器的基类：按名取参数（paramsDic），Execute 做处理。</summary>
    public abstract class BaseProcessor
    {
        protected Dictionary<string, object> paramsDic;

        protected BaseProcessor(Dictionary<string, object> paramsDic) { this.paramsDic = paramsDic; }

        public abstract void Execute();
    }
}

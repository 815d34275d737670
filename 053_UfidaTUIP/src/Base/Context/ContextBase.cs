/*
 * Base for page context objects. It builds an AccountInfo, which queries the account options at
 * once, plus an empty item dictionary, and serialises itself to JSON through JsonHelper.
 */
using System.Collections.Generic;
using Ufida.T.UIP.Util;

namespace Ufida.T.UIP.Base.Context
{
    public abstract class ContextBase
    {
        public ContextBase()
        {
            account = new AccountInfo();
            contextItems = new Dictionary<string, object>();
        }

        private AccountInfo account;
        /// <summary>
        /// json序列化时将无法获取到此属性
        /// </summary>
        public AccountInfo Account
        {
            get { return account; }
        }

        private Dictionary<string, object> contextItems;

        public Dictionary<string, object> ContextItems
        {
            get { return contextItems; }
        }

        /// <summary>
        /// Uses Dictionary.Add, so adding a key that is already present throws an
        /// ArgumentException.
        /// </summary>
        public void AddContextInfo(string key, object item)
        {
            contextItems.Add(key, item);
        }

        public string ToJson()
        {
            return JsonHelper.Serialize(this);
        }
    }
}

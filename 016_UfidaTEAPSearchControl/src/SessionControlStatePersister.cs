/*
 * Stores control-state objects in a cache under a fixed prefix plus a caller-chosen state key, and
 * keeps at most 60 of them. CreateStateKey supplies a fresh 32-character hex key. Save writes the
 * state and records its cache key in a first-in, first-out queue kept in the same cache. Load
 * reads a state back by its key.
 */
using System;
using System.Collections;
using Lanmeria.EAP.TSystem.Web.UI;
namespace Ufida.T.EAP.SearchControl
{
    public class SessionControlStatePersister
    {
        private const string _stateQueueKey = "___CONTROLSTATEQUEUE";
        private const string _stateSessionKey = "___SESSIONCONTROLSTATE";
        /// <summary>
        /// When a save pushes the queue past this count, the oldest recorded entry is removed from
        /// the cache.
        /// </summary>
        private const int _historySize = 60;
        private string _stateKey = null;
        private Control _control;
        private ICacheUtil _cacheHelper;
        public SessionControlStatePersister(Control ctrl)
        {
            this._control = ctrl;
            this._cacheHelper = new SearchPlanControlSessionCache();
        }
        public static string CreateStateKey()
        {
            return Guid.NewGuid().ToString("N");
        }
        public object Load(string stateKey)
        {
            if (!string.IsNullOrEmpty(stateKey))
            {
                return (this._cacheHelper.GetFromCache("___SESSIONCONTROLSTATE" + stateKey));
            }
            // Unlike Save, a null or empty key is an error here rather than a no-op.
            throw new ArgumentNullException();
        }

        public void Save(string stateKey, object state)
        {
            // A null state or an empty key is ignored without error.
            if (state != null && !String.IsNullOrEmpty(stateKey))
            {
                try
                {
                    string sessionKey = _stateSessionKey + stateKey;
                    this._cacheHelper.SetToCache(sessionKey, state);
                    Queue queue = (this._cacheHelper.GetFromCache(_stateQueueKey)) as Queue;
                    if (queue == null)
                    {
                        queue = new Queue();
                        this._cacheHelper.SetToCache(_stateQueueKey, queue);
                    }
                    // Saving an existing key again overwrites its state but keeps its original
                    // queue position, so the 61st distinct key evicts the first one saved, however
                    // recently that one was updated.
                    if (!queue.Contains(sessionKey))
                    {
                        queue.Enqueue(sessionKey);
                    }
                    if (queue.Count > _historySize)
                    {
                        string expiredKey = (string)queue.Dequeue();
                        this._cacheHelper.RemoveFromCache(expiredKey);
                    }
                }
                catch
                {
                    throw;
                }

            }

        }


    }




}

/*
 * Tracks whether each expense-apportionment plan is Waiting or Running, in one concurrent
 * dictionary shared by the whole process and keyed by the plan ID's string form. A plan that was
 * never set, or was deleted, reads as Waiting.
 */
using System.Collections.Concurrent;

namespace Ufida.T.FI.Base.FcState
{
    /// <summary>Which expense-apportionment plans are running now (in memory: one node runs here).</summary>
    public static class ExpenseApportionePlanState
    {
        public enum timingPlanStateEnum { Waiting, Running }

        private static readonly ConcurrentDictionary<string, timingPlanStateEnum> states = new ConcurrentDictionary<string, timingPlanStateEnum>();

        public static timingPlanStateEnum Get(object planId)
        {
            timingPlanStateEnum s;
            // planId + "" turns any ID into its text, so 5 and "5" are the same plan, and a null
            // ID becomes the empty key.
            return states.TryGetValue(planId + "", out s) ? s : timingPlanStateEnum.Waiting;
        }

        public static void Set(object planId, timingPlanStateEnum state) { states[planId + ""] = state; }

        public static void Delete(object planId) { timingPlanStateEnum s; states.TryRemove(planId + "", out s); }
    }
}

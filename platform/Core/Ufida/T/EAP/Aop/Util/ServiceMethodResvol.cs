namespace Ufida.T.EAP.Aop.Util
{
    /// <summary>
    /// The service method's user-controlled transaction. Sessions here run each statement in its own
    /// commit (none holds an open transaction between calls), so there is nothing left to commit or undo.
    /// </summary>
    public static class ServiceMethodResvol
    {
        public static void UserCtrlCommitTrans() { }

        public static void UserCtrlRollBackTrans() { }
    }
}

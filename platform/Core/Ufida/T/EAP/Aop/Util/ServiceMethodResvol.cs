namespace Ufida.T.EAP.Aop.Util
{
    /// <summary>
    /// Ends the user-controlled transaction of the current account's service call. Each DBSession statement
    /// commits on its own here (no transaction spans a service call), so there is nothing left to end.
    /// </summary>
    public static class ServiceMethodResvol
    {
        public static void UserCtrlCommitTrans() { }

        public static void UserCtrlRollBackTrans() { }
    }
}

/*
 * VeryHigh and Account are aliases for Global and have its value.
 */
namespace Ufida.T.EAP.VCache
{
    public enum CacheLevel { LOCAL_Thread, Global, WEBSESSION, Redis, Session, All, Sys, VeryHigh = Global, Account = Global }
}

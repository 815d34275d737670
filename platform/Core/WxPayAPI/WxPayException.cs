using System;

namespace WxPayAPI
{
    /// <summary>Stand-in for the WeChat pay SDK's error type (the SDK is not here): only what the callers test for.</summary>
    public class WxPayException : Exception
    {
        public WxPayException(string msg) : base(msg) { }
    }
}

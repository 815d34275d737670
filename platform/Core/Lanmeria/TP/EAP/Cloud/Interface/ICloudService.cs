using System;

namespace Lanmeria.TP.EAP.Cloud.Interface
{
    /// <summary>The cloud's SMS service (answered by the service stand-in: the call is logged, nothing is sent).</summary>
    public interface ICloudService
    {
        void SendCustomMobileVerifyCode(string code, string[] mobiles, string templateId, DateTime time);
    }
}

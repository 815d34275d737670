namespace Ufida.T.EAP.DataStruct.Context
{
    /// <summary>How the program is deployed and which product line it is (settings DeploymentType, ProductLine).</summary>
    public class TPDeployment
    {
        public enum DeploymentType
        {
            Standard, MultiCompany, Cloud, Saas, SaaS, SWS, AutoRegistration, CLOUD_NODE, Client, DeploymentCentrealized,
            Enterprise, OnPremises, Online, OnlineService, PRIVATE, Private, PrivateInstallType, Public, TPlusMSPSvr, 独占, Market, SaasCommunity
        }

        public enum ProductLine
        {
            Enterprise, NET, Cloud, Saas, CCPlus, CDP, CloySing, Dazh, Dec, DedicatedCloud, DedicatedCloudHost, GalvoRio,
            GalvoRioCloud, ICloud, KSserver, Retail, SF, YTSaas, BePlus, I6, Online, OverseaCloud, TK, U811, Ufida_U8CLOUD_V2_0, Ufida_U8CLOUD_V3_0, YSNCSP, Yifen, iGSP, iufo
        }
    }

    /// <summary>Special editions of the product (setting EditionType).</summary>
    public enum SpecialEditionType
    {
        Standard, DigtalEdition, GalvorioActive, GrowUp, Logistics, PublicCloudExperience, SN, T3, T3Plus, UFIDAT6PLUS
    }

    /// <summary>The editions an account can be of.</summary>
    public enum VersionTypeEnum
    {
        UFIDA_T_PLUS, UFIDA_T_PLUS_FLOW, UFIDA_T_MINI, UFIDA_T_ONLINE, A定制版, B标准版, CST中小型测试专业版, CST中小型测试大众版, CWT专业版,
        CWT大众版, FlagShip, Free, GMT专业版, GMT预热版, JDE_05或9标准版, T10专业版, T1分析版, T3_6版, T3专业版, T3分析版, T6分析版,
        TYHYC, U8CTP_150, VersionTypeEntGroupReal, VersionTypeEntReal
    }
}

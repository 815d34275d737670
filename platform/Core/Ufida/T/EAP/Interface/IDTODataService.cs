namespace Ufida.T.EAP.Interface
{
    /// <summary>REST name lanmeria.EAP.DTOData (called by 025's MECommonHelper.ResetCache through RestCaller).</summary>
    public interface IDTODataService
    {
        void ResetCache(string DsName, string TableName, string ResetParamCache, string ResetMetaDataCache);
    }
}

/*
 * Declares two services: one merges a replaced partner into the partner that remains, and one
 * turns face recognition on or off for a store.
 */
namespace Ufida.T.AA.DR.Interface
{
    /// <summary>人脸识别设备</summary>
    /// <summary>往来单位合并（零售档案）</summary>
    public interface ICommon
    {
        void ReplacePartners(Ufida.T.AA.DTO.PartnerDTO beReplacedPartner, Ufida.T.AA.DTO.PartnerDTO remainedPartner);
    }

    public interface IPriritro
    {
        void EnableFaceRecognition(string storeId);
        void DisableFaceRecognition(string storeId);
    }
}

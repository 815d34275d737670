// The carry-forward service that 037 calls (platform/Core/Ufida/T/SM/CarryForward/CarryForwardService.cs).
using System;
using System.Collections.Generic;
using Lanmeria.TP.EAP.Cloud.DTO;

namespace Ufida.T.SM.CarryForward.Interface
{
    /// <summary>
    /// Contract of the carry-forward service. It checks and saves a carry-forward, reads records by
    /// id, the current ones and a filtered log, and cancels, recovers or reports failures. What
    /// each string result holds comes from the implementing class.
    /// </summary>
    public interface ICarryForward
    {
        string CheckCarryForward(int caccNum);
        void SaveCarryForward(CarryForwardDTO carryForward);
        string CheckSave(CarryForwardDTO carryForward);
        string GetMinReserveCloudAccounts(int accNum);
        CarryForwardDTO GetCarryForwardById(int id);
        List<CarryForwardDTO> GetCurrentCarryForward();
        /// <summary>
        /// The log list and GetCarryForwardLogCount take the same QueryParameters, so a caller can
        /// pair the entries with their total.
        /// </summary>
        List<CarryForwardDTO> GetCarryForwardLog(QueryParameters queryParameters);
        int GetCarryForwardLogCount(QueryParameters queryParameters);
        int GetCarryForwardCount(string accNum);
        void CancelCarryForward(int id);
        void RecoverFailedAccount(int id);
        void SendErrorMail(string message);
    }
}

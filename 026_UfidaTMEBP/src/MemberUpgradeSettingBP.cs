/*
 * Business process for member upgrade settings. It adds a batch save that sends each DTO to
 * Create, Update or Delete according to its Status.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.ME.BE;
using Ufida.T.ME.DTO;

namespace Ufida.T.ME.BP
{
    public class MemberUpgradeSettingBP : BusinessEntityBpBase<MemberUpgradeSetting, MemberUpgradeSettingDTO>
    {

        /// <summary>
        /// Create and Update leave Status as it is; New, Modified and Delete are handled, and any
        /// other status is ignored.
        /// </summary>
        public void UpdateList(IList<MemberUpgradeSettingDTO> dtoList)
        {
            // The three status checks are independent and run in the order New, Modified, Delete.
            // A null list throws NullReferenceException.
            foreach (MemberUpgradeSettingDTO dto in dtoList)
            {
                if (dto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                {
                    Create(dto);
                }
                if (dto.Status == Ufida.T.EAP.Domains.DTOStatus.Modified)
                {
                    Update(dto);
                }
                if (dto.Status == Ufida.T.EAP.Domains.DTOStatus.Delete)
                {
                    Delete(dto);
                }
            }
        }


        /// <summary>
        /// Create and Update only call the base implementation, so saving behaves as in
        /// BusinessEntityBpBase.
        /// </summary>
        public override void Create(MemberUpgradeSettingDTO dto)
        {
            base.Create(dto);
        }

        public override void Update(MemberUpgradeSettingDTO dto)
        {
            base.Update(dto);
        }

    }
}

/*
 * Saves gift-setting DTOs: both Create and Update persist through NewDTOPersister.SaveMultilayer
 * with a fresh OqlCommand(true) and return the same DTO instance.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Domains;
using Ufida.T.ME.DTO;

namespace Ufida.T.ME.BE
{
    public class IntegralForGiftSetting : BusinessEntityTemplate<IntegralForGiftSettingDTO>
    {
        public override IntegralForGiftSettingDTO Create(IntegralForGiftSettingDTO dto)
        {
            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand OqlCommand = new OqlCommand(true);
            // The caller's object itself is saved and returned, so any changes SaveMultilayer
            // makes to it are visible to the caller.
            persister.SaveMultilayer(dto, OqlCommand);
            return dto;
        }

        public override IntegralForGiftSettingDTO Update(IntegralForGiftSettingDTO dto)
        {
            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand OqlCommand = new OqlCommand(true);
            persister.SaveMultilayer(dto, OqlCommand);
            return dto;
        }


    }
}

/*
 * Counts detail rows not marked Destroy, stopping as soon as more than one is found.
 */
namespace Ufida.T.PR.BP
{
    using System.Collections;

    using Ufida.T.EAP.Domains;

    public static  class VoucherDetailHelper
    {
        /// <summary>
        /// Returns 0, 1 or 2, where 2 means more than one. Every item must be a DTO, since foreach
        /// casts each one.
        /// </summary>
        public static int GetDetaiRowCount(IEnumerable list)
        {
            int destCount = 0;
            foreach (DTO dto in list)
            {
                if (dto.Status == DTOStatus.Destroy)
                {
                    continue;
                }

                destCount++;
                if (destCount > 1)
                {
                    return destCount;
                }
            }

            return destCount;
        }
    }
}

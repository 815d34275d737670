/*
 * Keeps track of the DTO shown by a voucher page and of its name and ID. Built from a
 * VoucherHelper, it listens to the voucher's set and get events and, while isCacheDTO is true,
 * caches the DTO each time. Built from a DTO, it caches that DTO at once. CurrentDTO returns the
 * cached DTO first and only otherwise asks the helper.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.WebController;

namespace Ufida.T.UIP
{
    public class DTOManager
    {
        VoucherHelper vh;
        private string dtoName;
        private string currentDtoId;

        //对DTO类型进行增强
        public delegate DTO ProcessDTOAfterGetDTO(DTO dto);
        /// <summary>
        /// Applied only when isCacheDTO is false and nothing is cached; it may return a replacement
        /// DTO.
        /// </summary>
        public event ProcessDTOAfterGetDTO ProcessDTOAfterGetDTOHandler;

        private DTO cachedDTO;
        public bool isCacheDTO = true;
        private DTO realDTO;
        public DTOManager(VoucherHelper vh)
        {
            this.vh = vh;
            this.vh.WebVoucher.BeforeSetDto += new VoucherDtoEventHandler(WebVoucher_BeforeSetDto);
            this.vh.WebVoucher.AfterSetDto += new VoucherDtoEventHandler(WebVoucher_AfterSetDto);
            this.vh.WebVoucher.AfterGetDto += new VoucherDtoEventHandler(WebVoucher_AfterGetDto);
        }
        public DTOManager(DTO dto)
        {
            CollectInfomation(dto);
        }

        void WebVoucher_BeforeSetDto(WebVoucher voucher, DTO dto)
        {
            realDTO = dto;
        }

        void WebVoucher_AfterGetDto(WebVoucher voucher, DTO dto)
        {
            if (isCacheDTO)
            {
                CollectInfomation(dto);
            }
        }

        void WebVoucher_AfterSetDto(WebVoucher voucher, DTO dto)
        {
            if (isCacheDTO)
            {
                CollectInfomation(dto);
            }
        }

        /// <summary>
        /// Resets a present "__FromService" flag to false before caching, and stores a null ID as
        /// "" so CurrentDtoID treats it as unset.
        /// </summary>
        void CollectInfomation(DTO dto)
        {
            if (dto.GetFieldValue("__FromService") != null)
            {
                dto.SetFieldValue("__FromService", false);
            }
            cachedDTO = dto;
            dtoName = dto.Name;
            currentDtoId = dto.ID == null ? "" : dto.ID.ToString();
        }
        /// <summary>
        /// 单据DTO名称
        /// </summary>
        public string DTOName
        {
            get
            {
                if (string.IsNullOrEmpty(dtoName))
                {
                    // Falls back to the runtime type name of CurrentDTO, which must then not be
                    // null.
                    dtoName = CurrentDTO.GetType().Name;
                }
                return dtoName;
            }
        }

        /// <summary>
        /// 当前单据DTO
        /// </summary>
        public DTO CurrentDTO
        {
            get
            {
                if (cachedDTO != null)
                {
                    return cachedDTO;
                }
                else if (vh != null)
                {
                    // No DTO is returned until the helper has an OldDTO.
                    if (vh.OldDTO == null)
                        return null;
                    // In caching mode the helper's DTO is returned without passing through
                    // ProcessDTOAfterGetDTOHandler.
                    if (isCacheDTO)
                        return vh.GetDTO();
                    else
                    {
                        DTO dto = vh.GetDTO();
                        if (ProcessDTOAfterGetDTOHandler != null)
                        {
                            return ProcessDTOAfterGetDTOHandler(dto);
                        }
                        else
                        {
                            return dto;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        #region getvalue

        /// <summary>
        /// 单据DTO ID的值
        /// </summary>
        public object CurrentDtoID
        {
            get
            {
                // An empty ID makes every read call GetDTO again; a non-empty ID is kept, and the
                // value is always returned as a string.
                if (string.IsNullOrEmpty(currentDtoId) && vh != null)
                {
                    object id = vh.GetDTO().ID;
                    return currentDtoId = id == null ? "" : id.ToString();
                }
                return currentDtoId;
            }
        }
        #endregion
    }

}

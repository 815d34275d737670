using System;
using System.Collections.Generic;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Voucher.WebComponent;

namespace Ufida.T.EAP.WebController
{
    /// <summary>Loads a card's voucher control and sets and reads the DTO it shows; a template's values by control.</summary>
    public partial class VoucherHelper
    {
        public VoucherHelper(WebVoucher voucher, Type modelType)
        {
            WebVoucher = voucher;
            ModelType = modelType;
        }

        public WebVoucher WebVoucher { get; private set; }
        public Type ModelType { get; private set; }
        /// <summary>The DTO last set.</summary>
        public DTO OldDTO { get; set; }

        /// <summary>The card's layout: a field for Code, Name and each plain property of the model (the card's layout files are not here).</summary>
        public void LoadVoucher(string cardName, string businessCode)
        {
            foreach (System.Reflection.PropertyInfo p in ModelType.GetProperties())
                if ((p.DeclaringType != typeof(DTO) || p.Name == "Code" || p.Name == "Name") && (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(DateTime)))
                    WebVoucher.LabelControls.Add(new LabelControl { ID = p.Name, FieldName = p.Name, Title = p.Name });
        }

        public void SetDTO(DTO dto)
        {
            WebVoucher.SetDTO(dto);
            OldDTO = dto;
        }

        public DTO GetDTO()
        {
            return WebVoucher.GetDto();
        }

        /// <summary>The DTO's values by the names of the template's controls.</summary>
        public static Dictionary<string, object> getDictionayDTOByVoucherInfo(VoucherInfo voucherInfo, DTO dto)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (LabelControlInfo c in voucherInfo.LabelControls) values[c.Name] = dto.GetFieldValue(c.FieldName ?? c.Name);
            return values;
        }
    }
}

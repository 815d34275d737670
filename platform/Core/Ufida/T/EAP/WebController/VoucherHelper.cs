using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Voucher.WebComponent;

namespace Ufida.T.EAP.WebController
{
    /// <summary>Loads a card's voucher control and sets and reads the DTO it shows.</summary>
    public class VoucherHelper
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
            WebVoucher.SetDto(dto);
            OldDTO = dto;
        }

        public DTO GetDTO()
        {
            return WebVoucher.GetDto();
        }
    }
}

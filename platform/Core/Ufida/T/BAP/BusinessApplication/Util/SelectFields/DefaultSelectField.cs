/*
 * Field lists for referenced archives. Every method returns "*", and each Default...SelectField
 * subclass only inherits that, so any of them can be used wherever the text is expected through
 * the implicit string conversion.
 */
namespace Ufida.T.BAP.BusinessApplication.Util.SelectFields
{
    /// <summary>The fields read for a referenced archive: the DTO is read whole here ("*").</summary>
    public interface ISelectField
    {
        string GetSelectField();
    }

    public class DefaultSelectField : ISelectField
    {
        /// <summary>
        /// The implicit conversion calls this parameterless overload, not the dtoName one. An
        /// override here therefore changes the converted text, and converting a null instance
        /// throws NullReferenceException.
        /// </summary>
        public virtual string GetSelectField() { return "*"; }

        public virtual string GetSelectField(string dtoName) { return "*"; }

        /// <summary>Where a module's own sync takes the field list as text.</summary>
        public static implicit operator string(DefaultSelectField field) { return field.GetSelectField(); }
    }

    /// <summary>
    /// These subclasses add nothing, so each gives "*" like the base class.
    /// </summary>
    public class DefaultDepartmentSelectField : DefaultSelectField { }
    public class DefaultDistrictSelectField : DefaultSelectField { }
    public class DefaultInventoryClassSelectField : DefaultSelectField { }
    public class DefaultInventorySelectField : DefaultSelectField { }
    public class DefaultPartnerClassSelectField : DefaultSelectField { }
    public class DefaultPartnerSelectField : DefaultSelectField { }
    public class DefaultPersonSelectField : DefaultSelectField { }
    public class DefaultProjectSelectField : DefaultSelectField { }
    public class DefaultStoreSelectField : DefaultSelectField { }
    public class DefaultUnitSelectField : DefaultSelectField { }
    public class DefaultBusiTypeSelectField : DefaultSelectField { }
    public class DefaultVoucherTypeSelectField : DefaultSelectField { }
    public class DefaultCurrencySelectField : DefaultSelectField { }
}

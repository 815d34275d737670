/*
 * Carries one industry type's ids, code, name, description, sort position and step length.
 */
namespace Ufida.T.SM.IndustryType.DTO
{
    /// <summary>行业类型。</summary>
    public partial class IndustryTypeDTO
    {
        /// <summary>
        /// The industry service fills this from Code when Code parses as an integer, and 0
        /// otherwise.
        /// </summary>
        public int ID { get; set; }
        public int AutoID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int IndexOrder { get; set; }
        public string StepLength { get; set; }
    }
}

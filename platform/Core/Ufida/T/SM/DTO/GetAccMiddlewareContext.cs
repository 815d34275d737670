/*
 * Completes an option-page item with its name, value and UI state. The defaults are visible,
 * enabled, no data sources and an empty dynamic Tag. A middleware context wraps one such item.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace Ufida.T.SM.DTO
{
    /// <summary>选项页的一项选项</summary>
    public partial class AccInformationView
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnable { get; set; } = true;
        public List<object> DataSources { get; set; } = new List<object>();
        public dynamic Tag { get; set; } = new ExpandoObject();
    }

    public class GetAccMiddlewareContext
    {
        public AccInformationView ViewModel { get; set; }
    }
}

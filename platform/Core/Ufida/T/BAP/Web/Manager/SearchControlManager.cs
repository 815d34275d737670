// Stand-in (037): platform types of Ufida.T.BAP.Web.Manager that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.BAP.Web.Manager
{
    /// <summary>A list page's search panel: the search control of its search (name and style).</summary>
    public class SearchControlManager
    {
        public dynamic SearchControl { get; set; }
        public string SearchName { get; set; }
        public SearchStyle SearchStyle { get; set; }
        public SearchControlManager() { }
        public SearchControlManager(object searchControl, string searchName, SearchStyle searchStyle)
        {
            SearchControl = searchControl;
            SearchName = searchName;
            SearchStyle = searchStyle;
        }
    }
}

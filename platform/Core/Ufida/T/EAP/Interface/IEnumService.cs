/*
 * Contract that EnumService implements: single items by id, code or name, arrays of a type's items
 * with an optional filter and count, whole enumerations, and adding an item.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public interface IEnumService
    {
        EnumItem getEnumItem(string id);
        EnumItem getEnumValue(string enumType, string code);
        EnumItem getEnumValue(string dsName, string enumType, string code);
        EnumItem GetEnumItembyCode(string enumType, string code);
        EnumItem getEnumItembyEnumNameItemName(string enumType, string name);
        EnumItem[] getEnumValuesByName(string enumType);
        EnumItem[] getEnumValues(string enumId);
        EnumItem[] GetEnumItems(string enumId, int top);
        EnumObj getEnumByName(string name);
        EnumObj[] getEnums();
        /// <summary>
        /// The shorter array overloads in EnumService delegate to this one.
        /// </summary>
        EnumItem[] getEnumValuesByName(string enumType, string where, int top);
        void addEnumValue(string enumId, EnumItem item);
    }
}

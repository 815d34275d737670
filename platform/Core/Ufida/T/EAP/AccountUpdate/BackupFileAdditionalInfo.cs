using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Ufida.T.EAP.AccountUpdate
{
    /// <summary>The account a backup file holds (its AdditionalXml.xml): company, administrator, account and version.</summary>
    [Serializable]
    public partial class BackupFileAdditionalInfo
    {
        public Guid AccountId { get; set; }
        public Guid AccountAdminId { get; set; }
        public string AccountAdminName { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAbbre { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyZip { get; set; }
        public string CompanyLawPresent { get; set; }
        public string Bank { get; set; }
        public string TaxNum { get; set; }
        public string Tel { get; set; }
        public string Fax { get; set; }
        public bool TaxCate { get; set; }
        public double TaxRate { get; set; }
        public byte[] CompanyImage { get; set; }
        public string Memo { get; set; }
        public int State { get; set; }
        public int Duration { get; set; }
        public int Year { get; set; }
        public int AccountType { get; set; }
        public string Version { get; set; }
        public string AccountNum { get; set; }
        public string AccountName { get; set; }
        public string DsName { get; set; }
        public string AccountPath { get; set; }
        public string VersionNum { get; set; }
        /// <summary>The cloud retail backup the account's backup goes with, and its functions ("" when the file names none).</summary>
        public string CCBackupId { get; set; }
        public string CCFunctions { get; set; }

        /// <summary>The additional XML of an uploaded backup: its root's CCBackupId and CCFunctions elements.</summary>
        public static BackupFileAdditionalInfo ToObject(XmlDocument xml)
        {
            XmlElement root = xml.DocumentElement;
            return new BackupFileAdditionalInfo
            {
                CCBackupId = root.SelectSingleNode("CCBackupId")?.InnerText ?? string.Empty,
                CCFunctions = root.SelectSingleNode("CCFunctions")?.InnerText ?? string.Empty
            };
        }

        /// <summary>Its XML, as the backup's AdditionalXml.xml holds it (UTF-8).</summary>
        public override string ToString()
        {
            MemoryStream stream = new MemoryStream();
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
                new XmlSerializer(typeof(BackupFileAdditionalInfo)).Serialize(writer, this);
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}

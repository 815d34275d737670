/*
 * Parses a list of XML nodes into a dictionary of client event keys and values. Only elements
 * named ClientEvent that carry both a "key" and a "value" attribute are kept. ReportNode builds
 * one of these from the child nodes of a Report element.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// this is a set used to restore the user define client events'key and value
    /// </summary>
    public class ClientEventCollection
    {
        private Dictionary<String, String> eventList = new Dictionary<string, string>();
        public Dictionary<String, String> EventList
        {
            get
            {
                return this.eventList;
            }
        }
        public String this[String fieldName]
        {
            get
            {
                // Throws KeyNotFoundException when no event has that key, so check
                // EventList.ContainsKey first if the key may be absent.
                return this.eventList[fieldName];
            }
        }

        public int Count
        {
            get
            {
                return this.eventList.Count;
            }
        }

        public ClientEventCollection(XmlNodeList list)
        {
            if (list != null && list.Count > 0)
            {
                foreach (XmlNode node in list)
                {
                    // Other element names, text and comment nodes are skipped silently.
                    if (node.Name != "ClientEvent")
                    {
                        continue;
                    }
                    XmlAttribute att_key = node.Attributes["key"];
                    XmlAttribute att_value = node.Attributes["value"];
                    if (att_key != null && att_value != null)
                    {
                        // Dictionary.Add throws ArgumentException on a second ClientEvent with the
                        // same key, which fails the whole constructor.
                        this.eventList.Add(att_key.Value, att_value.Value);
                    }
                }
            }
        }
    }
}

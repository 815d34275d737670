/*
 * Holds the data for one tree node: display text, value, leaf flag, image URL, child nodes and
 * free-form attributes. Children are TreeNodeInfo objects too, so a tree is built by nesting nodes
 * through Items. Items and Attributes start as empty collections, so callers can add to them at
 * once, but their setters accept any replacement, null included.
 */
using System.Collections.Generic;

namespace Ufida.T.EAP.SearchControl
{
   public class TreeNodeInfo
    {
       private string text;

       public string Text
       {
           get { return text; }
           set { text = value; }
       }

       private string value;

       public string Value
       {
           get { return value; }
           set { this.value = value; }
       }

       private bool isLeaf;

       public bool IsLeaf
       {
           get { return isLeaf; }
           set { isLeaf = value; }
       }

       private string imageUrl;

       public string ImageUrl
       {
           get { return imageUrl; }
           set { imageUrl = value; }
       }

       private IList<TreeNodeInfo> items = new List<TreeNodeInfo>();

       public IList<TreeNodeInfo> Items
       {
           get { return items; }
           set { items = value; }
       }

       private Dictionary<string, object> attributes = new Dictionary<string, object>();

       public Dictionary<string, object> Attributes
       {
           get { return attributes; }
           set { attributes = value; }
       }
    }
}

/*
 * Builds a preview tree for a Web API call from an industry type and its accounting subjects. The
 * industry is the root, its subject classes are the second level and their subjects are the third,
 * each level sorted by Code. Keys are numbered in one running sequence as nodes are created.
 */
using Lanmeria.TP.Web.Http;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using AjaxPro;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.UIP.Base.ExceptionHandler;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.SM.IndustryType.Interface;
using Ufida.T.SM.IndustryType.DTO;

namespace Ufida.T.SM.UIP.UA
{
    public class PreviewAccountController : TApiControllerBase
    {
        private bool BadWords(string parameters)
        {
            // Input flagged by ServerConstants.BadWords yields an empty list and no service call.
            return ServerConstants.BadWords(parameters);
        }

        public List<Node> Get(string industry)
        {
            List<Node> ret = new List<Node>();
            if (BadWords(industry))
            {
                return ret;
            }
            Node nodeMy = new Node();

            var industryService = ServiceFactory.getService<IIndustryType>();

            // Keys run depth-first: root "1", first class "2", its subjects "3" and "4", next
            // class "5", and so on.
            int count = 1;

            var industryTypeInfo = industryService.GetIndustryTypeWithSubject(industry);

            // If the industry is not found, the result is still a one-element list holding an
            // empty Node with null key and title.
            if (industryTypeInfo != null)
            {
                nodeMy.title = string.Format("{0}", industryTypeInfo.Name);
                nodeMy.key = count.ToString();
                count = count + 1;

                if (industryTypeInfo.SubjectClass != null && industryTypeInfo.SubjectClass.Count > 0)
                {
                    List<Node> subNodes = new List<Node>();
                    foreach (var subjectClassItem in industryTypeInfo.SubjectClass.OrderBy(t => t.Code).ToList())
                    {
                        Node subNode = new Node();
                        subNode.title = string.Format("{0}", subjectClassItem.Name);
                        subNode.key = count.ToString();
                        count = count + 1;
                        if (subjectClassItem.Subject != null && subjectClassItem.Subject.Count > 0)
                        {
                            List<Node> subNodes1 = new List<Node>();
                            foreach (var subjectItem in subjectClassItem.Subject.OrderBy(t => t.Code).ToList())
                            {
                                Node subNode1 = new Node();
                                // Subject titles combine code and name, for example "1001 Cash";
                                // class and root titles carry the name only.
                                subNode1.title = string.Format("{0} {1}", subjectItem.Code, subjectItem.Name);
                                subNode1.key = count.ToString();
                                count = count + 1;
                                subNodes1.Add(subNode1);
                            }
                            // Classes without subjects keep children null rather than an empty
                            // list.
                            subNode.children = subNodes1;
                        }
                        subNodes.Add(subNode);
                    }
                    nodeMy.children = subNodes;
                }
            }

            return new List<Node> { nodeMy };
        }
    }
    /// <summary>
    /// A tree node with a key and a title; children stays null for leaves.
    /// </summary>
    public class Node
    {
        public string key { get; set; }
        public string title { get; set; }
        public List<Node> children { get; set; }
    }
}

// Stand-in for a SharePoint server's lists.asmx web service, so that Publish can run here: it
// serves GetListAndView and UpdateListItems (Cmd="New" only) over HttpListener, keeps the items
// in memory and checks no credentials. It is not SharePoint.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace SharePointStub
{
    /// <summary>
    /// A calendar list of the stand-in with its IDs and the items stored in it.
    /// </summary>
    public class StubList
    {
        public StubList(string name)
        {
            Name = name;
            ID = Guid.NewGuid().ToString("B").ToUpperInvariant();
            ViewID = Guid.NewGuid().ToString("B").ToUpperInvariant();
        }

        public string Name { get; private set; }
        public string ID { get; private set; }
        public string ViewID { get; private set; }

        readonly List<Dictionary<string, string>> items = new List<Dictionary<string, string>>();
        public IList<Dictionary<string, string>> Items { get { return items; } }
    }

    /// <summary>
    /// Answers the SOAP calls of lists.asmx under the given prefix until it is stopped.
    /// </summary>
    public class SharePointServer
    {
        const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        const string ListsNamespace = "http://schemas.microsoft.com/sharepoint/soap/";

        readonly HttpListener listener = new HttpListener();

        public SharePointServer(string prefix, IEnumerable<string> listNames)
        {
            listener.Prefixes.Add(prefix);
            Lists = listNames.Select(n => new StubList(n)).ToList();
        }

        public IList<StubList> Lists { get; private set; }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        static void Main(string[] args)
        {
            var server = new SharePointServer(args[0], args.Skip(1));
            server.Start();
            foreach (var list in server.Lists)
            {
                Console.WriteLine("{0}: list {1}, view {2}", list.Name, list.ID, list.ViewID);
            }
            Console.WriteLine("Serving lists.asmx under {0}; Ctrl+C stops.", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                var request = new XmlDocument();
                request.Load(context.Request.InputStream);
                var call = (XmlElement)request.GetElementsByTagName("Body", SoapNamespace)[0].FirstChild;
                var listName = call["listName", ListsNamespace].InnerText;
                var list = Lists.FirstOrDefault(l => l.Name.Equals(listName, StringComparison.OrdinalIgnoreCase) || l.ID.Equals(listName, StringComparison.OrdinalIgnoreCase));

                string body;
                if (list == null)
                {
                    context.Response.StatusCode = 500;
                    body = "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>List does not exist.</faultstring></soap:Fault>";
                }
                else if (call.LocalName == "GetListAndView")
                {
                    body = Result(call.LocalName, string.Format("<ListAndView><List ID=\"{0}\" Name=\"{0}\" Title=\"{1}\" /><View Name=\"{2}\" /></ListAndView>", list.ID, SecurityElement.Escape(list.Name), list.ViewID));
                }
                else
                {
                    body = Result(call.LocalName, "<Results>" + string.Concat(UpdateListItems(list, call["updates", ListsNamespace])) + "</Results>");
                }

                var bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNamespace + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Stores each New method of the batch as an item and gives one Result element for each.
        /// </summary>
        IEnumerable<string> UpdateListItems(StubList list, XmlElement updates)
        {
            foreach (XmlElement method in updates.GetElementsByTagName("Method"))
            {
                // Methods other than New are skipped without a Result element, whereas
                // SharePoint's UpdateListItems also carries out Update and Delete.
                if (method.GetAttribute("Cmd") != "New")
                {
                    continue;
                }
                var item = method.GetElementsByTagName("Field").Cast<XmlElement>().ToDictionary(f => f.GetAttribute("Name"), f => f.InnerText);
                list.Items.Add(item);
                var id = list.Items.Count;
                Console.WriteLine("{0}: item {1}: {2}", list.Name, id, string.Join(", ", item.Select(f => f.Key + "=" + f.Value)));
                // Every stored item reports error code zero and takes its list position as ID.
                // SharePoint instead reports a failing method's own error code in its Result.
                yield return string.Format("<Result ID=\"{0},New\"><ErrorCode>0x00000000</ErrorCode><ID>{1}</ID></Result>", SecurityElement.Escape(method.GetAttribute("ID")), id);
            }
        }

        static string Result(string operation, string content)
        {
            return string.Format("<{0}Response xmlns=\"{1}\"><{0}Result>{2}</{0}Result></{0}Response>", operation, ListsNamespace, content);
        }
    }
}

/*
 * Wraps two operations of SharePoint's lists.asmx SOAP service for MainWindow's publishing path.
 * Each method passes its arguments to SoapHttpClientProtocol.Invoke, which sends them as a
 * document-literal wrapped request to the proxy's Url and returns the reply's Result element as an
 * XmlNode.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace SharePointListService.VeldeRix.SharePoint
{
    /// <summary>
    /// Client proxy of SharePoint's lists.asmx web service, with the operations this program calls.
    /// </summary>
    [WebServiceBinding(Name = "ListsSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    class Lists : SoapHttpClientProtocol
    {
        /// <summary>
        /// The SOAPAction and the request and response namespaces must match the service's, or it
        /// will not recognise the call or its reply.
        /// </summary>
        [SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/GetListAndView", RequestNamespace = "http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace = "http://schemas.microsoft.com/sharepoint/soap/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetListAndView(string listName, string viewName)
        {
            var results = Invoke("GetListAndView", new object[] { listName, viewName });
            // Invoke returns the call's output values as an array, and the Result element is its
            // first entry.
            return (XmlNode)results[0];
        }

        [SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/UpdateListItems", RequestNamespace = "http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace = "http://schemas.microsoft.com/sharepoint/soap/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode UpdateListItems(string listName, XmlNode updates)
        {
            var results = Invoke("UpdateListItems", new object[] { listName, updates });
            return (XmlNode)results[0];
        }
    }
}

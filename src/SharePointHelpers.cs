using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using SharePointListService.VeldeRix.SharePoint;

namespace VeldeRix.SharePointHolidayLoader
{
    /// <summary>
    /// Builds CAML batches for the lists.asmx web service and sends them.
    /// </summary>
    static class SharePointHelpers
    {
        /// <summary>
        /// An empty batch for the given view; a failed item does not stop the rest.
        /// </summary>
        internal static XmlElement CreateBatch(string viewId)
        {
            var batch = new XmlDocument().CreateElement("Batch");
            batch.SetAttribute("OnError", "Continue");
            batch.SetAttribute("ViewName", viewId);
            return batch;
        }

        /// <summary>
        /// Appends one New method to the batch, with a field for each entry of the dictionary.
        /// </summary>
        internal static void AddNewItemsToBatch(XmlElement batch, IDictionary<string, object> fields)
        {
            var document = batch.OwnerDocument;
            var method = document.CreateElement("Method");
            method.SetAttribute("ID", (batch.ChildNodes.Count + 1).ToString(CultureInfo.InvariantCulture));
            method.SetAttribute("Cmd", "New");
            foreach (var field in fields)
            {
                var element = document.CreateElement("Field");
                element.SetAttribute("Name", field.Key);
                element.InnerText = Convert.ToString(field.Value, CultureInfo.InvariantCulture);
                method.AppendChild(element);
            }
            batch.AppendChild(method);
        }

        /// <summary>
        /// SharePoint's ISO 8601 date form, such as 2024-05-17T00:00:00Z.
        /// </summary>
        internal static string ToSharePointDateTimeFormat(DateTime date)
        {
            return date.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sends the whole batch to the list in one UpdateListItems call.
        /// </summary>
        internal static void Insert(XmlElement batch, Lists proxy, string listId)
        {
            proxy.UpdateListItems(listId, batch);
        }
    }
}

/*
 * Turns an exception or a plain message into a SOAP fault whose detail element holds the error as
 * XML child elements in the NORNENIA4 namespace. BuildAndLogError first logs the exception under
 * the service name, then builds the fault. The fault actor comes from the current HTTP request
 * URL, so these methods need a live HttpContext.
 */
using log4net;
using System;
using System.Xml;
using System.Web;
using System.Web.Services.Protocols;

namespace Nornenia.SAP
{
    internal class SoapErrorHandler
    {
        public static readonly string nornenia4NameSpace = "http://www.archive-vendor.example/webservices/NORNENIA4/";

        private ILog log;
        private string nameOfWS;

        public SoapErrorHandler(string nameOfWS, ILog log)
        {
            this.nameOfWS = nameOfWS;
            this.log = log;
        }

        /// <summary>
        /// Creates the child through the parent's owner document so it can be appended; children
        /// appear in call order.
        /// </summary>
        static void AddTextNode(XmlNode exNode, string name, string text)
        {
            XmlNode exsubNode = exNode.OwnerDocument.CreateNode(XmlNodeType.Element, name, nornenia4NameSpace);
            XmlText exstackText = exNode.OwnerDocument.CreateTextNode(text);
            exsubNode.AppendChild(exstackText);
            exNode.AppendChild(exsubNode);
        }

        /// <summary>
        /// Recurses down the inner exception chain: an exception with two nested inner exceptions
        /// gives two levels of InnerException elements, each holding Message, StackTrace, Source
        /// and Type.
        /// </summary>
        static void BuildSoapExceptionNode(XmlNode exNode, System.Exception ex)
        {
            AddTextNode(exNode, "Message", ex.Message);
            AddTextNode(exNode, "StackTrace", ex.StackTrace);
            AddTextNode(exNode, "Source", ex.Source);
            AddTextNode(exNode, "Type", ex.GetType().ToString());
            if (ex.InnerException != null)
            {
                XmlNode exsubNode = exNode.OwnerDocument.CreateNode(XmlNodeType.Element, "InnerException", nornenia4NameSpace);
                exNode.AppendChild(exsubNode);
                BuildSoapExceptionNode(exsubNode, ex.InnerException);
            }
        }

        public SoapException BuildSoapException(System.Exception ex)
        {
            XmlDocument doc = new XmlDocument();
            // Uses the SOAP detail element name and namespace so the node can serve as the fault's
            // detail.
            XmlNode detailNode = doc.CreateNode(XmlNodeType.Element, SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);

            BuildSoapExceptionNode(detailNode, ex);

            // Both overloads report the Client fault code, whatever the error.
            SoapException soapEx = new SoapException(
                ex.Message,
                SoapException.ClientFaultCode,
                HttpContext.Current.Request.Url.AbsoluteUri,
                detailNode);
            return soapEx;
        }

        public SoapException BuildSoapException(string message)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode detailNode = doc.CreateNode(XmlNodeType.Element, SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);

            AddTextNode(detailNode, "Message", message);

            SoapException soapEx = new SoapException(
                message,
                SoapException.ClientFaultCode,
                HttpContext.Current.Request.Url.AbsoluteUri,
                detailNode);
            return soapEx;
        }

        public SoapException BuildAndLogError(string logMe, System.Exception ex)
        {
            // The log entry is prefixed with the service name and the caller's label, joined by a
            // dot.
            log.Error(nameOfWS + "." + logMe, ex);

            return BuildSoapException(ex);
        }
    }
}

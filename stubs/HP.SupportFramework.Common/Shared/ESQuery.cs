// Stand-in for the host framework's entitlement-service query (HP.SupportFramework.Shared.ESQuery). The
// service is a server that can't be had here: the answer comes from a records file whose path is the
// environment variable HPSF_ES_RECORDS. The file holds one Unit element per unit,
//   <Units><Unit SerialNumber="..." ProductNumber="..."><CombinedUnitEntitlement>...</CombinedUnitEntitlement></Unit></Units>
// and the reply is that unit's CombinedUnitEntitlement inside an EsReply, as the service sends it.
using System;
using System.IO;
using System.Xml;

namespace HP.SupportFramework.Shared
{
    public class ESQuery
    {
        public const string RecordsVariable = "HPSF_ES_RECORDS";

        private readonly string reply;

        /// <summary>
        /// Asks for the entitlement of one unit. location, user and word are what the service is
        /// asked with; the records file answers for every caller alike.
        /// </summary>
        public ESQuery(string serialNumber, string productNumber, string location, string user, string word)
        {
            string records = Environment.GetEnvironmentVariable(RecordsVariable);
            if (String.IsNullOrEmpty(records) || !File.Exists(records))
                return; // the service can't be reached: no reply
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(records);
            XmlDocument answer = new XmlDocument();
            XmlElement esReply = answer.CreateElement("EsReply");
            answer.AppendChild(esReply);
            XmlNode entitlement = null;
            foreach (XmlElement unit in doc.DocumentElement.SelectNodes("Unit"))
            {
                if (unit.GetAttribute("SerialNumber") == serialNumber && unit.GetAttribute("ProductNumber") == productNumber)
                    entitlement = unit.SelectSingleNode("CombinedUnitEntitlement");
            }
            if (entitlement != null)
            {
                esReply.AppendChild(answer.ImportNode(entitlement, true));
            }
            else
            {
                XmlElement error = answer.CreateElement("ErrorMessage");
                error.InnerText = "No entitlement found for serial number " + serialNumber + " and product number " + productNumber + ".";
                esReply.AppendChild(error);
            }
            reply = answer.OuterXml;
        }

        /// <summary>
        /// The service's XML reply, or null when it could not be reached.
        /// </summary>
        public string Reply
        {
            get { return reply; }
        }
    }
}

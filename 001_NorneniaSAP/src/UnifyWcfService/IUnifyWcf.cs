/*
 * Declares the client side of a remote workflow service: one operation starts a named workflow for
 * a list of item URIs with name/value properties and a text of extended properties, the other
 * lists the workflows that can be started this way.
 */
namespace Nornenia.SAP.UnifyWcfService {
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.ServiceModel;

    /// <summary>
    /// The operations of the Unify WCF service that PAMerp calls.
    /// </summary>
    [ServiceContract(Namespace="http://www.archivevendor.example/webservices/NORNENIA-STORAGE/", ConfigurationName="UnifyWcfService.IUnifyWcf")]
    public interface IUnifyWcf {

        [OperationContract]
        string Workflow_StartNew(string wfName, string startUser, List<string> itemUris, List<NameValue> properties, string extendedProperties);

        [OperationContract]
        List<string> Workflow_ListWebServiceStarts();
    }

    /// <summary>
    /// The DataContract name and namespace fix the wire form, so this type, not
    /// Nornenia.API.NameValue, is the one the service deserializes.
    /// </summary>
    [DataContract(Name="NameValue", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    public class NameValue {

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Value { get; set; }
    }
}

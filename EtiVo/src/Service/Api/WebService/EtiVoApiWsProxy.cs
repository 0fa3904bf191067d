/*
 * Calls a remote SOAP web service over HTTP for server status and maps the response onto plain
 * classes. StatusWS sends GetStatus either synchronously or through a Begin/End pair. The XML
 * serializer fills Status, LocationInfo and TimeSpan from the XML returned in the service's
 * namespace.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace EtiVo.Service.Api.WebService {
	using System.Xml.Serialization;

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="StatusWSSoap", Namespace="http://fennonix.com/etivo/web/status")]
	public class StatusWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
		public StatusWS() {
			// The default endpoint is a local host path; callers can replace Url before making a
			// call.
			this.Url = "http://localhost/etivowebx/Services/StatusWs.asmx";
		}
    
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://fennonix.com/etivo/web/status/GetStatus", RequestNamespace="http://fennonix.com/etivo/web/status", ResponseNamespace="http://fennonix.com/etivo/web/status", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public Status GetStatus() {
			object[] results = this.Invoke("GetStatus", new object[0]);
			// Invoke returns the response parts as an array, and the status object is its first
			// element, cast back to Status.
			return ((Status)(results[0]));
		}
    
		public System.IAsyncResult BeginGetStatus(System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetStatus", new object[0], callback, asyncState);
		}
    
		/// <summary>
		/// Must receive the IAsyncResult from BeginGetStatus; the result is read the same way as in
		/// GetStatus.
		/// </summary>
		public Status EndGetStatus(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((Status)(results[0]));
		}
	}
    
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fennonix.com/etivo/web/status")]
	public class Status {
        
		public int FailedEncodings;
        
		public bool HasNewVersion;

		public double InitComplete;

		public string InitFailReason;

		public bool IsReady;
        
		public LocationInfo[] LocationList;
        
		public string NewVersion;

		public string NewVersionDescription;

		public string NewVersionLink;

		public string ServerVersion;
        
		public int SuccessfulEncodings;
        
		public int TotalEncodedShows;
        
		public long TotalFetchedData;
        
		/// <summary>
		/// Inside this namespace, TimeSpan names the empty class below rather than System.TimeSpan,
		/// so this field holds no duration values.
		/// </summary>
		public TimeSpan UpTime;
	}
    
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fennonix.com/etivo/web/status")]
	public class LocationInfo {
        
		public long Free;
        
		public string LocationDir;
	}
    
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fennonix.com/etivo/web/status")]
	public class TimeSpan {
	}
}

/*
 * SOAP client proxy for a single web method that asks a remote service whether a newer version of
 * a product exists, offered both as a blocking call and as a Begin/End asynchronous pair. Both
 * forms unpack the same response array: element 0 is the boolean result, and elements 1 to 4 fill
 * version, text, html and link in that order.
 */
namespace EtiVo.Service.EtiVoCenterInfo {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="InfoSoap", Namespace="http://fennonix.com/EtiVo/EtiVoCenter")]
    public class Info : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public Info() {
            // The default endpoint points at the local machine; Url can be reassigned on the
            // instance before a call to reach another server.
            this.Url = "http://localhost/etivocenter/info.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://fennonix.com/EtiVo/EtiVoCenter/GetNewVersionInfo", RequestNamespace="http://fennonix.com/EtiVo/EtiVoCenter", ResponseNamespace="http://fennonix.com/EtiVo/EtiVoCenter", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool GetNewVersionInfo(string productId, string myVersion, out string version, out string text, out string html, out string link) {
            object[] results = this.Invoke("GetNewVersionInfo", new object[] {
                        productId,
                        myVersion});
            version = ((string)(results[1]));
            text = ((string)(results[2]));
            html = ((string)(results[3]));
            link = ((string)(results[4]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetNewVersionInfo(string productId, string myVersion, System.AsyncCallback callback, object asyncState) {
            // The IAsyncResult returned here must be passed to EndGetNewVersionInfo, which blocks
            // until the response has arrived and then unpacks it.
            return this.BeginInvoke("GetNewVersionInfo", new object[] {
                        productId,
                        myVersion}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndGetNewVersionInfo(System.IAsyncResult asyncResult, out string version, out string text, out string html, out string link) {
            object[] results = this.EndInvoke(asyncResult);
            version = ((string)(results[1]));
            text = ((string)(results[2]));
            html = ((string)(results[3]));
            link = ((string)(results[4]));
            return ((bool)(results[0]));
        }
    }
}

namespace RaldaRel.OpenSource.Core.RENBELIXVersionService {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class VersionServiceSoapClient : System.ServiceModel.ClientBase<RaldaRel.OpenSource.Core.RENBELIXVersionService.VersionServiceSoap>, RaldaRel.OpenSource.Core.RENBELIXVersionService.VersionServiceSoap {
        
        public VersionServiceSoapClient() {
        }
        
        public VersionServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public VersionServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VersionServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VersionServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RaldaRel.OpenSource.Core.RENBELIXVersionService.CheckVersionResponse RaldaRel.OpenSource.Core.RENBELIXVersionService.VersionServiceSoap.CheckVersion(RaldaRel.OpenSource.Core.RENBELIXVersionService.CheckVersionRequest request) {
            return base.Channel.CheckVersion(request);
        }
        
        public RaldaRel.OpenSource.Core.RENBELIXVersionService.VersionInfo CheckVersion(string edition, string currentVersion, string domainName) {
            RaldaRel.OpenSource.Core.RENBELIXVersionService.CheckVersionRequest inValue = new RaldaRel.OpenSource.Core.RENBELIXVersionService.CheckVersionRequest();
            inValue.Body = new RaldaRel.OpenSource.Core.RENBELIXVersionService.CheckVersionRequestBody();
            inValue.Body.edition = edition;
            inValue.Body.currentVersion = currentVersion;
            inValue.Body.domainName = domainName;
            RaldaRel.OpenSource.Core.RENBELIXVersionService.CheckVersionResponse retVal = ((RaldaRel.OpenSource.Core.RENBELIXVersionService.VersionServiceSoap)(this)).CheckVersion(inValue);
            return retVal.Body.CheckVersionResult;
        }
    }
}

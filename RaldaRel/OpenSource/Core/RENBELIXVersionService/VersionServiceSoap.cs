#pragma warning disable 1591

namespace RaldaRel.OpenSource.Core.RENBELIXVersionService {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RENBELIXVersionService.VersionServiceSoap")]
    public interface VersionServiceSoap {
        
        // CODEGEN: Generating message contract since the wrapper name (CheckVersionRequest) of message CheckVersionRequest does not match the default value (CheckVersion)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CheckVersion", ReplyAction="*")]
        RaldaRel.OpenSource.Core.RENBELIXVersionService.CheckVersionResponse CheckVersion(RaldaRel.OpenSource.Core.RENBELIXVersionService.CheckVersionRequest request);
    }

}

#pragma warning restore 1591

namespace KNmMagsuBD.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmMagsuWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmMagsuWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmMagsuWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out  int ErrorCount, ref  object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmMagsuWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out  int RecsOut, int Options, string CommandText, ref  object[] Params, ref  object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmMagsuWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmMagsuWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/AS_GetParams", ReplyAction="http://kactus/IKNmMagsuWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref  object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmMagsuWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref  object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/AS_Execute", ReplyAction="http://kactus/IKNmMagsuWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref  object Params, ref  object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/ProgramLogin", ReplyAction="http://kactus/IKNmMagsuWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out  object[] pDataOUT, out  string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/Generic", ReplyAction="http://kactus/IKNmMagsuWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out  object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmMagsuWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmMagsuWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmMagsuWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out  object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/GenerarRMT", ReplyAction="http://kactus/IKNmMagsuWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmMagsuWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMagsuWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmMagsuWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out  object[] pDataOUT, out  string pStError);
    }


}

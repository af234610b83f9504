namespace KFdEnfunBD.ServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKFdEnfunWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKFdEnfunWCF {
        
        /// <summary>
        /// Represents a ServiceOperation named AS_ApplyUpdates defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKFdEnfunWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Represents a ServiceOperation named AS_GetRecords defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/AS_GetRecords", ReplyAction="http://kactus/IKFdEnfunWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        /// <summary>
        /// Represents a ServiceOperation named AS_DataRequest defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/AS_DataRequest", ReplyAction="http://kactus/IKFdEnfunWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Represents a ServiceOperation named AS_GetProviderNames defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKFdEnfunWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        /// <summary>
        /// Represents a ServiceOperation named AS_GetParams defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/AS_GetParams", ReplyAction="http://kactus/IKFdEnfunWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        /// <summary>
        /// Represents a ServiceOperation named AS_RowRequest defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/AS_RowRequest", ReplyAction="http://kactus/IKFdEnfunWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// Represents a ServiceOperation named AS_Execute defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/AS_Execute", ReplyAction="http://kactus/IKFdEnfunWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Represents a ServiceOperation named ProgramLogin defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/ProgramLogin", ReplyAction="http://kactus/IKFdEnfunWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// Represents a ServiceOperation named Generic defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/Generic", ReplyAction="http://kactus/IKFdEnfunWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Represents a ServiceOperation named BuscarFechaServidor defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKFdEnfunWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        /// <summary>
        /// Represents a ServiceOperation named ActualizarSalidas defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/ActualizarSalidas", ReplyAction="http://kactus/IKFdEnfunWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// Represents a ServiceOperation named BuscarPathProgramaArreglo defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKFdEnfunWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(
                    object[] pArrPrograma, 
                    string pStParams, 
                    string pStTipUsua, 
                    string pStCodUsua, 
                    out object[] pDataOUT);
        
        /// <summary>
        /// Represents a ServiceOperation named GenerarRMT defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/GenerarRMT", ReplyAction="http://kactus/IKFdEnfunWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        /// <summary>
        /// Represents a ServiceOperation named AsignaEmpresa defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/AsignaEmpresa", ReplyAction="http://kactus/IKFdEnfunWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Represents a ServiceOperation named EjecutarSQL defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/EjecutarSQL", ReplyAction="http://kactus/IKFdEnfunWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// Represents a ServiceOperation named DiviPol defined in the schema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdEnfunWCF/DiviPol", ReplyAction="http://kactus/IKFdEnfunWCF/DiviPolResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int DiviPol(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}

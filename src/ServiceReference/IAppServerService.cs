using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace KNmPelrelioBD.ServiceReference
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmPelrelioWCF", SessionMode = SessionMode.Required)]
    public interface IAppServerService
    {
        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmPelrelioWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmPelrelioWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmPelrelioWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmPelrelioWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmPelrelioWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmPelrelioWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/AS_Execute", ReplyAction = "http://kactus/IKNmPelrelioWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmPelrelioWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/Generic", ReplyAction = "http://kactus/IKNmPelrelioWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmPelrelioWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmPelrelioWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmPelrelioWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmPelrelioWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmPelrelioWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmPelrelioWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmPelrelioWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}

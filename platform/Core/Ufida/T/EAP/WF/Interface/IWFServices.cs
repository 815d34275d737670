namespace Ufida.T.EAP.WF.Interface
{
    public interface IWFAuditService { }
    public interface IWFDataService { }
    public interface IWFOptionSettingService { }
    public interface IWFPerformerService { }
    public interface IWFRestService { }
    public interface IWFSolutionService { }
    public interface IWFTaskService { }
    public interface IWFVoucherQueryService { }
}

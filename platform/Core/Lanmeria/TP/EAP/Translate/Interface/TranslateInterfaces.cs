using Lanmeria.TP.EAP.Translate.DTO;

// The data-translation engine's services (not in the repo): DataTranslateService keeps a process, DataTranslateEngine applies it.
namespace Lanmeria.TP.EAP.Translate.Interface
{
    public interface IDataTranslateEngine
    {
        void TranslateVoucher(string translateCode, Ufida.T.EAP.Domains.DTO fromDTO, Ufida.T.EAP.Domains.DTO toDTO);
    }

    public interface IDataTranslateService
    {
        void SaveProcessInfo(ProcessInfo processInfo);
    }
}

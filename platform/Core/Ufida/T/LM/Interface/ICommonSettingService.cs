/*
 * Declares two void logistics setting calls: toggling auto positioning and syncing driver
 * settings.
 */
namespace Ufida.T.LM.Interface
{
    public interface ICommonSettingService
    {
        void LMAutoPosition(bool autoPosition);
        void SyncDriverSet();
    }
}

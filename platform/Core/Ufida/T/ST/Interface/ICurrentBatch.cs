namespace Ufida.T.ST.Interface
{
    /// <summary>The warning counts 051's ForcastWarningService asks of this module (by the type's name; the module is not here).</summary>
    public interface ICurrentBatch
    {
        int GetWarrantyPeriodWarningCount();
    }
}

/*
 * Declares contracts for six archives: unit group, RdStyle, project, project class, partner class
 * and inventory location. Each lists rows by selected fields and a where condition and creates a
 * row from its DTO. Only the partner class contract also fetches by ID.
 */
using System.Collections;
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public interface IUnitGroupService
    {
        IList FindList(string selectFields, string where);
        void Create(UnitGroupDTO dto);
    }

    public interface IRdStyleService
    {
        IList FindList(string selectFields, string where);
        void Create(RdStyleDTO dto);
    }

    public interface IProjectService
    {
        IList FindList(string selectFields, string where);
        void Create(ProjectDTO dto);
    }

    public interface IProjectClassService
    {
        IList FindList(string selectFields, string where);
        void Create(ProjectClassDTO dto);
    }

    public interface IPartnerClassService
    {
        PartnerClassDTO FindById(object id);
        IList FindList(string selectFields, string where);
        void Create(PartnerClassDTO dto);
    }

    public interface IInvLocationService
    {
        IList FindList(string selectFields, string where);
        void Create(InvLocationDTO dto);
    }
}

using System;

namespace Ufida.T.AA.DTO
{
    /// <summary>Archive DTOs the piece-wage DTOs refer to (by ID; no member is read here).</summary>
    [Serializable] public class DepartmentDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class RoutingDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class ProcessDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class ProcessTeamDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class ProjectDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class EquipmentDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class WorkCenterDTO : Ufida.T.EAP.Domains.DTO { }
}

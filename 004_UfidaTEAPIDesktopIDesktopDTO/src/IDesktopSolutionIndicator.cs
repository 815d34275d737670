/*
 * Plain indicator record with integer Id and GroupId and string code, name and icon; it has no
 * change tracking.
 */
namespace Ufida.T.EAP.IDesktop.IDesktopDTO
{
    public class IDesktopSolutionIndicator
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public int GroupId { get; set; }
    }
}

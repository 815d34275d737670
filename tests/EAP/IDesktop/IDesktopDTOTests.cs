/*
 * Checks change tracking and cloning of the desktop solution DTOs. Setters on an Unchanged
 * solution mark it Modified and record property names, Clone carries that record and copies the
 * items, and the list setter ignores null.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.IDesktop.IDesktopDTO;
using Xunit;

namespace Ufida.T.Tests.EAP.IDesktop
{
    public class IDesktopDTOTests
    {
        // J010: 方案记录改动，复制时带上改动并深拷贝子项
        [Fact]
        public void SolutionTracksChangesAndClonesDeep()
        {
            IDesktopSolutionDTO solution = new IDesktopSolutionDTO();
            // The status is set first, so the changes that follow are what mark the solution
            // Modified.
            solution.DTOStatus = DTOStatus.Unchanged;
            solution.MenuCode = "IDesktop";
            solution.IsSystem = false;
            IDesktopSolutionItemDTO item = new IDesktopSolutionItemDTO();
            item.IDesktopAppItemDTO = new IDesktopAppItemDTO { Url = "/tplus/GL/VoucherList.aspx" };
            item.Panel = 2;
            solution.IDesktopSolutionItemDTOs.Add(item);
            Assert.Equal(DTOStatus.Modified, solution.DTOStatus);
            // Of the three changes, only MenuCode appears in ChangedProperty, under its camel-case
            // name.
            Assert.Equal(new[] { "menuCode" }, solution.ChangedProperty);

            IDesktopSolutionDTO copy = (IDesktopSolutionDTO)solution.Clone();
            Assert.Equal(new[] { "menuCode" }, copy.ChangedProperty);
            Assert.NotSame(item, copy.IDesktopSolutionItemDTOs[0]);
            Assert.Equal(2, copy.IDesktopSolutionItemDTOs[0].Panel);
            // The cloned item is a new object with Panel copied, but its IDesktopAppItemDTO is
            // left null.
            Assert.Null(copy.IDesktopSolutionItemDTOs[0].IDesktopAppItemDTO);
        }

        [Fact]
        public void ListSetterIgnoresNullAndTracksReplacement()
        {
            IDesktopSolutionDTO solution = new IDesktopSolutionDTO();
            IList<IDesktopSolutionItemDTO> items = solution.LeftDesktopSolutionItemDtos;
            // Assigning null keeps the existing list and records nothing. Assigning a new list
            // records the change under its camel-case name.
            solution.LeftDesktopSolutionItemDtos = null;
            Assert.Same(items, solution.LeftDesktopSolutionItemDtos);
            Assert.Empty(solution.ChangedProperty);
            solution.LeftDesktopSolutionItemDtos = new List<IDesktopSolutionItemDTO>();
            Assert.Equal(new[] { "leftDesktopSolutionItemDTOs" }, solution.ChangedProperty);
        }
    }
}

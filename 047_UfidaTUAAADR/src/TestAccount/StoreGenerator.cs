/*
 * Seeds test store records until the number of stores reaches the requested total. Generate counts
 * existing stores and loads shared inputs: the store-type enum items, the current user's marketing
 * organization and its partner, active partners, active warehouses without positions, active
 * departments, the shift enum and active settle styles. It then builds one store per missing index
 * through GenerateEntity. GenerateEntity fills the header fields, adds settle-style, POS,
 * cash-shield and shift detail rows, and then creates the store through the store service. A
 * failure on one store is handled and the loop continues, while a failure during setup ends the
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.Privilege.Interface;


namespace Ufida.T.UA.AA.DR.TestAccount
{
    public class StoreGenerator : AbstractEntityGenerator
    {
        #region 服务声明
        private IEnumService iEnumService;
        private IStore iStoreService;
        private IWarehouseService iWarehouseService;
        private IDepartmentService iDepartmentService;
        private IPartnerService iPartnerService;
        private ISettleStyleService iSettleStyleService;
        #endregion

        /// <summary>
        /// Resolves every service once, so all later calls share the same instances.
        /// </summary>
        public StoreGenerator()
        {
            this.iEnumService = ServiceFactory.getService<IEnumService>();
            this.iStoreService = ServiceFactory.getService<IStore>();
            this.iWarehouseService = ServiceFactory.getService<IWarehouseService>();
            this.iDepartmentService = ServiceFactory.getService<IDepartmentService>();
            this.iPartnerService = ServiceFactory.getService<IPartnerService>();
            this.iSettleStyleService = ServiceFactory.getService<ISettleStyleService>();
        }

        public override void Generate(EntityGenerateDescription description)
        {
            Helper.LogHelper logHelper = Helper.GetLogHelper(description);
            try
            {
                // The existing count is both the stop check and the first index to generate. For
                // example, with 2 stores and a GenerateCount of 5, the loop builds indices 2, 3
                // and 4, which keeps generated codes from starting over at zero.
                int count = (int)DTOPersister.GetCount(new StoreDTO(), "1=1");
                if (count >= description.GenerateCount)
                {
                    logHelper.Write("已经存在数据，不需要再生成");
                    return;
                }

                EnumObj ent = iEnumService.getEnumByName("StoreType");//取实体名
                //取零售类型
                EnumItem storetype = new EnumItem();
                EnumItem storetype_sc = new EnumItem();
                foreach (EnumItem item in ent.Items)
                {

                    if (item.Id.Equals(StoreType.Store, StringComparison.CurrentCultureIgnoreCase))
                    {
                        storetype = item;
                    }
                    else if (item.Id.Equals(StoreType.SpecialCounter, StringComparison.CurrentCultureIgnoreCase))
                    {
                        storetype_sc = item;
                    }
                }

                IUserService idto = ServiceFactory.getService<IUserService>();
                Ufida.T.EAP.Privilege.UserDTO dto = idto.GetCurrentUser();
                MarketingOrganDTO marketingorg = dto.MarketingOrganDTO;

                // This partner belongs to the user's marketing organization and is used only for
                // even-indexed stores.
                PartnerDTO pdto = iStoreService.GetPartnerDTO(marketingorg.ID);
                IList partlist = iPartnerService.FindList(" id,code,name ", " Disabled=0 ");
                int countpt = partlist.Count;

                // Each store takes the warehouse at its own index, so index i needs at least i+1
                // warehouses in this list.
                IList wlist = iWarehouseService.FindList(" id,code,name ", " Disabled=0 and hasPosition = 0 ");

                IList listdp = iDepartmentService.FindList(" id,code,name ", " Disabled=0 ");
                int countdp = listdp.Count;

                EnumObj enumshifts = iEnumService.getEnumByName("DR_Shift");

                IList listsettlestyle = iSettleStyleService.FindList(" Disabled=0 ");
                for (int i = count; i < description.GenerateCount; i++)
                {
                    try
                    {
                        // Breaks out of the whole loop rather than skipping one store. For
                        // example, with 3 warehouses, index 3 stops generation.
                        if (i > wlist.Count - 1)
                        {
                            logHelper.Write("缺少仓库数量，增加的门店数量必须小于等于仓库数量。");
                            break;
                        }
                        // Even indices with a usable organization partner become Store-type
                        // stores. All other indices become special counters, using partner i %
                        // countpt; for example, i=5 with 4 partners picks partner 1. Departments
                        // cycle the same way with i % countdp.
                        if (i % 2 == 0 && pdto != null && pdto.ID != null)
                        {
                            GenerateEntity(description, i, storetype, pdto, wlist[i] as WarehouseDTO, listdp[i % countdp] as DepartmentDTO, listsettlestyle, marketingorg, enumshifts);
                        }
                        else
                        {
                            GenerateEntity(description, i, storetype_sc, partlist[i % countpt] as PartnerDTO, wlist[i] as WarehouseDTO, listdp[i % countdp] as DepartmentDTO, listsettlestyle, marketingorg, enumshifts);
                        }
                        WriteLog(description, i);
                    }
                    catch (Exception ex)
                    {
                        // Catching per store lets the remaining indices still be attempted after
                        // one create fails.
                        Helper.HandleException(description, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.HandleException(description, ex);
            }
        }

        /// <summary>
        /// Builds one complete store DTO from the shared inputs for the given index and persists it
        /// with a single Create call.
        /// </summary>
        private void GenerateEntity(EntityGenerateDescription description, int index, EnumItem ItemStoreType, PartnerDTO partnerdto, WarehouseDTO warehousedto, DepartmentDTO departmentdto, IList listSettleStyle, MarketingOrganDTO marketingorgandto, EnumObj enumshifts)
        {
            StoreDTO dto = new StoreDTO();
            dto.Status = DTOStatus.Unchanged;
            Helper.SetDTOPro(dto, index, "门店");
            // Copies the Code that the preceding helper call filled in, so it must stay after that
            // call.
            dto.Abbreviation = dto.Code;
            dto.Shorthand = "MD" + index;
            dto.StoreType = ItemStoreType;
            dto.Address = "门店地址" + index;

            dto.Warehouse = warehousedto;
            dto.Idwarehouse = warehousedto.ID;
            dto.Department = departmentdto;
            dto.Iddepartment = departmentdto.ID;
            // The same partner is used as both the customer and the settlement customer.
            dto.Customer = partnerdto;
            dto.Idcustomer = partnerdto.ID;
            dto.SettlementCustomer = partnerdto;
            dto.IdsettlementCustomer = partnerdto.ID;
            dto.MarketingOrgan = marketingorgandto;
            dto.IdmarketingOrgan = marketingorgandto.ID;

            // All detail collections are filled before Create, so the store and its rows are sent
            // together.
            GenerateSettleStyle(ref dto, listSettleStyle);
            GeneratePos(ref dto);
            GenerateCashShield(ref dto);
            GenerateShift(ref dto, enumshifts);

            iStoreService.Create(dto);
        }

        private void GenerateSettleStyle(ref StoreDTO dto, IList listSettleStyle)
        {
            // Adds settle styles in list order and stops after the first one whose bank account
            // type is cash. The cash style itself is added, later ones are skipped, and if no
            // style is cash, every style is added.
            for (int i = 0; i < listSettleStyle.Count; i++)
            {
                StoreSettleStyleDTO detaildto = new StoreSettleStyleDTO();
                SettleStyleDTO settlestyle = listSettleStyle[i] as SettleStyleDTO;
                detaildto.SettleStyle = settlestyle;
                detaildto.IdsettleStyle = settlestyle.ID;
                detaildto.BankAccount = settlestyle.BankAccount;
                detaildto.IdbankAccount = settlestyle.IdbankAccount;
                detaildto.Status = DTOStatus.Unchanged;
                dto.SettleStyleDetails.Add(detaildto);
                if (settlestyle.BankAccount.BankNoType.Id.ToString().Equals(AccountType.Cash, StringComparison.CurrentCultureIgnoreCase))
                {
                    return;//只生成一个现金账户，多的没有生成
                }
            }
        }

        private void GeneratePos(ref StoreDTO dto)
        {
            // Adds three POS rows whose codes are the store code plus "000" and 1 to 3; for a
            // store code X, that gives X0001, X0002 and X0003.
            for (int i = 1; i < 4; i++)
            {
                POSDTO subdto = new POSDTO();
                subdto.Status = DTOStatus.Unchanged;
                subdto.POSCode = dto.Code + "000" + i.ToString();
                subdto.POSName = subdto.POSCode;
                dto.POSDetails.Add(subdto);
            }
        }

        private void GenerateCashShield(ref StoreDTO dto)
        {
            CashShieldDTO subdto = new CashShieldDTO();
            subdto.Status = DTOStatus.Unchanged;
            // One cash shield per store, reusing the store code.
            subdto.CashShieldCode = dto.Code;
            dto.CashShieldDetails.Add(subdto);
        }

        private void GenerateShift(ref StoreDTO dto, EnumObj enumshifts)
        {
            // Caps shifts at three, or fewer when the enum has fewer items. Start times are fixed
            // by position: the first three items get 08:30, 13:00 and 19:30.
            int count = 3;
            if (enumshifts.Items.Count < 3)
            {
                count = enumshifts.Items.Count;
            }
            for (int i = 0; i < count; i++)
            {
                StoreShiftDTO subdto = new StoreShiftDTO();
                subdto.Status = DTOStatus.Unchanged;
                subdto.ShiftName = enumshifts[i];
                if (i == 0)
                {
                    subdto.StartTime = "08:30:00";
                }
                else if (i == 1)
                {
                    subdto.StartTime = "13:00:00";
                }
                else if (i == 2)
                {
                    subdto.StartTime = "19:30:00";
                }
                dto.ShiftDetails.Add(subdto);
            }
        }

        /// <summary>
        /// Header and detail instancing both return a new blank DTO.
        /// </summary>
        public override DTO InstanceHeader()
        {
            return new DTO();
        }

        public override DTO InstanceDetail()
        {
            return new DTO();
        }
    }
}

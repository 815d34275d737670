/*
 * Registers, at construction time, a batch of SQL that grants operation rights on several menu
 * codes to actor '15' and adjusts one column set. This happens only when the application property
 * APP_Lanmeria_Franchise reads "1". The batch is built line by line in a StringBuilder and handed
 * once to SetOptionOperatorSql, and Operate adds nothing beyond the base class. Each grant follows
 * one pattern. First the actor's existing rows for a menu code are deleted. Then, for every
 * operation, a row is inserted with idfunctionauth 0 and at once repointed through @@identity to
 * the real ID, looked up by menu code and operation name.
 */
using System.Text;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.DI.AccountOption
{
    public class FranchiseOperator : AbstractOperator
    {
        /// <summary>
        /// Adds no behaviour of its own; the SQL this option relies on was already set by the
        /// constructor, so it is in place whatever dataStatus the base logic receives.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }
        /// <summary>
        /// Builds and registers the SQL every time an instance is created; when the franchise
        /// property is anything other than "1", the builder stays empty and an empty string is
        /// still passed to SetOptionOperatorSql.
        /// </summary>
        public FranchiseOperator()
        {
            var sb = new StringBuilder();
            //授权加盟店..
            if (MetaDataProcessor.GetProperty("APP", "APP_Lanmeria_Franchise") == "1")
            {
                // Runs directly through MetaDataProcessor for the three codes DI15, DI20 and DI25,
                // not as part of the SQL batch built below.
                MetaDataProcessor.AddMarketingOrganCodeToCodeRule(new System.Collections.Generic.List<string>() { "DI15", "DI20", "DI25" });
                // Sets IsSystem to 0 on the MarketingOrgan.Name column of every column-set
                // solution named DropDownGrid_BankAccountDTO; the embedded line breaks only wrap
                // the statement and do not split it.
                sb.AppendLine("update Eap_ColumnSet set IsSystem=0 where \r\n                                                          Field='MarketingOrgan.Name' \r\n                                                          and SolutionID in (select ID from eap_ColumnSetSolution where Name='DropDownGrid_BankAccountDTO')");
                // Clearing actor 15's DI01 rows first keeps the insert below from adding a second
                // DI01 Read row when the constructor runs again for an account that already has
                // one.
                sb.AppendLine("delete eap_holdfunctionauth where idactor='15' and menucode='DI01'");
                // idfunctionauth is written as 0 and overwritten by the next update; this row
                // alone uses Null for Tag, while the later inserts use an empty string.
                sb.AppendLine("insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])\r\n                            values('DI01','Read','0',(0),'15',Null)");
                // @@identity returns the last identity value generated in the session, so this
                // update must directly follow its insert; another identity-generating insert in
                // between would make it rewrite the wrong row. Example: if the insert above
                // created row 812, row 812 gets the ID of the EAP_FunctionAuth row with menucode
                // DI01 and name Read; if no such row exists, the subquery yields NULL and
                // idfunctionauth becomes NULL.
                sb.AppendLine(" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI01' and name='Read') where id = @@identity");

                // One delete covers all seventeen DI15 operations that follow, so every DI15
                // insert must stay after it; moving an insert above it would get that row removed.
                sb.AppendLine(@"delete eap_holdfunctionauth where idactor='15' and menucode='DI15'");
                // Each DI15 operation is an insert/update pair in the same order as DI01 above;
                // adding an operation means adding both statements together.
                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','Add','0',
                                    (0),'15','')");
                // Each update repeats the menucode and operation name of the insert just above it;
                // a mismatch would point the row at another operation's ID, or at NULL.
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Add') where id = @@identity");


                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag]) 
                            values('DI15','Read','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Read') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag]) 
                            values('DI15','Delete','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Delete') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','Edit','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Edit') where id = @@identity");


                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','Print','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Print') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','Export','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Export') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','Audit','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Audit') where id = @@identity");
                
                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag]) 
                            values('DI15','Setting','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Setting') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','Unaudit','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Unaudit') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','Message','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Message') where id = @@identity");


                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','AttachmentRead','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='AttachmentRead') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','AttachmentEdit','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='AttachmentEdit') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','PrintTemplateSetting','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='PrintTemplateSetting') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','Close','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Close') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','Open','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='Open') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values('DI15','CurrentStockRead','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='CurrentStockRead') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])
                            values ('DI15','AttachmentChange','0',
                                    (0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI15' and name='AttachmentChange') where id = @@identity");

                // Three further menu codes, DI3501, DI3530 and DI3510, each get the same four
                // operations after their own delete: Read, SendMail, Print and Export.
                sb.AppendLine(@"delete eap_holdfunctionauth where menucode='di3501' and idactor = '15'");
                // The insert is split across two AppendLine calls; the newline between the column
                // list and the values clause does not end the statement, so the two lines still
                // form one insert whose identity the following update reads.
                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3501','Read','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3501' and name='Read') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3501','SendMail','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3501' and name='SendMail') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3501','Print','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3501' and name='Print') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3501','Export','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3501' and name='Export') where id = @@identity");

                // Same four-operation pattern as DI3501, applied to DI3530.
                sb.AppendLine(@"delete eap_holdfunctionauth where menucode='di3530' and idactor = '15'");
                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3530','Read','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3530' and name='Read') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3530','SendMail','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3530' and name='SendMail') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3530','Print','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3530' and name='Print') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3530','Export','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3530' and name='Export') where id = @@identity");

                // Same pattern again for DI3510.
                sb.AppendLine(@"delete eap_holdfunctionauth where menucode='di3510' and idactor = '15'");
                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3510','Read','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3510' and name='Read') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3510','SendMail','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3510' and name='SendMail') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3510','Print','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3510' and name='Print') where id = @@identity");

                sb.AppendLine(@"insert into eap_holdfunctionauth ([menucode],[name],[isusergroup],[idfunctionauth],[idactor],[Tag])");
                sb.AppendLine(@"values('DI3510','Export','0',(0),'15','')");
                sb.AppendLine(@" update eap_holdfunctionauth set [idfunctionauth]=(select ID from EAP_FunctionAuth where menucode='DI3510' and name='Export') where id = @@identity");

            }
            // The string keeps the statements in the order they were appended, which the
            // insert/update pairs depend on.
            SetOptionOperatorSql(sb.ToString());
        }
    }
}

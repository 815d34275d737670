-- 单据状态、数据来源：会员零售（025-036）、计件与物流工资（028、055-059）共读的一套
INSERT INTO eap_enum (id, enumType, code, name) SELECT '181', 'VoucherState', '00', '未审' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'VoucherState' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '189', 'VoucherState', '01', '已审' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'VoucherState' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '190', 'VoucherState', '02', '生效' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'VoucherState' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93016', 'DataSource', '16', '微生活' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DataSource' AND code = '16');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93017', 'DataSource', '17', '手工录入' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DataSource' AND code = '17');
-- 记账状态：会员储值单新增 00、审核 03、积分转储值审核 01（026 MemberStorageBP、IntegralForStorageBP）；'637' 已记账为代码所写；报表另读 04、Reconcilabled、revised（027 MemberStorageDetailRpt）
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93000', 'DocPostStates', '00', '未记账' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DocPostStates' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '637', 'DocPostStates', '01', '已记账' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DocPostStates' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93003', 'DocPostStates', '03', '已审核' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DocPostStates' AND code = '03');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93004', 'DocPostStates', '04', NULL WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DocPostStates' AND code = '04');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93005', 'DocPostStates', 'Reconcilabled', '已对账' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DocPostStates' AND code = 'Reconcilabled');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93006', 'DocPostStates', 'revised', '已修订' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DocPostStates' AND code = 'revised');
-- 储值单数据来源、核对状态（026 MemberStorageBP、ProjectStorageBP，027 MemberStorageService）
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93010', 'MemberStorageDataSource', '00', '后台手工' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'MemberStorageDataSource' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '51204', 'MemberStorageDataSource', '01', '微生活' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'MemberStorageDataSource' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93013', 'MemberStorageDataSource', '03', 'U会员' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'MemberStorageDataSource' AND code = '03');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '601', 'TickState', '00', '已勾对' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'TickState' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '602', 'TickState', '01', '未勾对' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'TickState' AND code = '01');
-- 积分兑换礼品的出库状态（026 IntegralForGiftBp）
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93030', 'VoucherOutStockState', '00', '未出库' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'VoucherOutStockState' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93031', 'VoucherOutStockState', '01', '已出库' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'VoucherOutStockState' AND code = '01');
-- 项目储值消费的零售单（026 ProjectStorageBP）：配送方式 销售、发货与收货状态、班次 当天
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93040', 'RE_DistributionMode', '01', '销售' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'RE_DistributionMode' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93041', 'ReDeliveryStatus', '02', '未发货' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'ReDeliveryStatus' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93042', 'RE_ReceiveStatus', '02', '未发货' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'RE_ReceiveStatus' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93043', 'DR_Shift', '03', '当天' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_Shift' AND code = '03');
-- 促销（029、030）：类型、星期、满足条件、对象、客户、门店、折扣与返现方式、组合条件
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1615', 'DR_PromotionType', '00', '整单折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1616', 'DR_PromotionType', '01', '单品折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1617', 'DR_PromotionType', '02', '整单返现/折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1618', 'DR_PromotionType', '03', '单品返现/折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '03');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1619', 'DR_PromotionType', '04', '整单满减优惠' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '04');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1620', 'DR_PromotionType', '05', '单品满赠' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '05');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1621', 'DR_PromotionType', '06', '整单满赠' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '06');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1622', 'DR_PromotionType', '07', '单品组合满赠' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '07');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2103', 'DR_PromotionType', '10', '单品返现' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '10');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2104', 'DR_PromotionType', '11', '单品赠货' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '11');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '51115', 'DR_PromotionType', '12', '销售组合满赠' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionType' AND code = '12');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93050', 'DR_Week', '00', '星期一' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_Week' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93051', 'DR_Week', '01', '星期二' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_Week' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93052', 'DR_Week', '02', '星期三' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_Week' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93053', 'DR_Week', '03', '星期四' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_Week' AND code = '03');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93054', 'DR_Week', '04', '星期五' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_Week' AND code = '04');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93055', 'DR_Week', '05', '星期六' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_Week' AND code = '05');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93056', 'DR_Week', '06', '星期日' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_Week' AND code = '06');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1628', 'DR_MeetCondition', '00', '数量' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_MeetCondition' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1629', 'DR_MeetCondition', '01', '金额' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_MeetCondition' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1625', 'DR_PromotionObject', '00', '存货' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionObject' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1626', 'DR_PromotionObject', '01', '存货分类' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionObject' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1627', 'DR_PromotionObject', '02', '品牌' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionObject' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2105', 'DR_PromotionCustomer', '00', '全部客户' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionCustomer' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2106', 'DR_PromotionCustomer', '01', '客户分类' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionCustomer' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2107', 'DR_PromotionCustomer', '02', '销售区域' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionCustomer' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2108', 'DR_PromotionCustomer', '03', '业务员' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionCustomer' AND code = '03');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2109', 'DR_PromotionCustomer', '04', '销售片区' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionCustomer' AND code = '04');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2166', 'DR_PromotionStore', '00', '全部门店' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionStore' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2162', 'DR_PromotionStore', '01', '门店' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionStore' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2163', 'DR_PromotionStore', '02', '门店类型' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionStore' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2164', 'DR_PromotionStore', '03', '部门' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionStore' AND code = '03');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2165', 'DR_PromotionStore', '04', '商圈' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_PromotionStore' AND code = '04');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1630', 'DR_DiscountWay', '00', '折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_DiscountWay' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1633', 'DR_CashBackWay', '00', '折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_CashBackWay' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1634', 'DR_CashBackWay', '01', '返现' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_CashBackWay' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2112', 'DR_CashBackWay', '02', '阶梯折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_CashBackWay' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2113', 'DR_CashBackWay', '03', '阶梯返现' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_CashBackWay' AND code = '03');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2110', 'DR_TrussCondition', '00', '组合满足' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_TrussCondition' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2111', 'DR_TrussCondition', '01', '按原数量' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_TrussCondition' AND code = '01');
-- 会员储值规则的储值类型（026 MemberStorageBP 按 id 关联 eap_EnumItem）；促销类型也是枚举 392 的项（029、030 按 id 关联 eap_EnumItem）
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '2099', NULL, '01', '单次储值' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '2099');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '2100', NULL, '02', '累计储值' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '2100');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '1615', 392, '00', '整单折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '1615');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '1616', 392, '01', '单品折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '1616');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '1617', 392, '02', '整单返现/折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '1617');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '1618', 392, '03', '单品返现/折扣' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '1618');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '1619', 392, '04', '整单满减优惠' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '1619');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '1620', 392, '05', '单品满赠' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '1620');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '1621', 392, '06', '整单满赠' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '1621');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '1622', 392, '07', '单品组合满赠' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '1622');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '2103', 392, '10', '单品返现' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '2103');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '2104', 392, '11', '单品赠货' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '2104');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '51115', 392, '12', '销售组合满赠' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '51115');
-- 业务类型 门店零售（026 ProjectStorageBP 按编码 RE90 取）
INSERT INTO aa_busitype (id, code, name) SELECT 93090, 'RE90', '门店零售' WHERE NOT EXISTS (SELECT 1 FROM aa_busitype WHERE code = 'RE90');
-- 客户分类（2106）也是 eap_EnumItem 的项：050 PRCustomerClassOperatorForSaleSingleCashBack 按往来单位分类改它的 CustomUse
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '2106', NULL, '01', '客户分类' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '2106');
-- 会员状态 正常：代码比较 id 1636（025-027）与编码 0002（026 IntegralForGiftBp 读 eap_enum，047 AADRMemberUniquePhone 读 eap_enumitem）
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1636', 'DR_MemberState', '0002', '正常' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_MemberState' AND code = '0002');
INSERT INTO eap_EnumItem (id, idEnum, code, name) SELECT '1636', NULL, '0002', '正常' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '1636');
-- 积分类型：会员积分明细按 id 写入与比较（025 IntegralClear，026 IntegralAdjustBP、IntegralClearBP、IntegralForGiftBp、MemberStorageBP、ProjectStorageBP）；027 IntegralModifyDetailRpt 取编码 0002 调整、0003 清除
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1639', 'DR_IntegralType', '0001', '零售获得积分' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_IntegralType' AND code = '0001');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1640', 'DR_IntegralType', '0002', '调整获得积分' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_IntegralType' AND code = '0002');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1641', 'DR_IntegralType', '0003', '积分清除' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_IntegralType' AND code = '0003');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1642', 'DR_IntegralType', '0004', '兑换礼品' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_IntegralType' AND code = '0004');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '1692', 'DR_IntegralType', '0005', '换现金' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_IntegralType' AND code = '0005');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2118', 'DR_IntegralType', '0006', '余额换现金' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_IntegralType' AND code = '0006');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2119', 'DR_IntegralType', '0007', '超额消费赠送' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_IntegralType' AND code = '0007');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '2120', 'DR_IntegralType', '0008', '充值赠送积分' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_IntegralType' AND code = '0008');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '56764', 'DR_IntegralType', '0009', '项目充值赠送积分' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DR_IntegralType' AND code = '0009');
-- 测试账套的生成器（047 StoreGenerator 按 id 取门店类型；MemberTypeGenerator 取积分/折扣类型的第一项 按存货分类 或第二项 按品牌，026 MemberIntegralBP 比较积分类型 id 1608 按存货分类、其余 按品牌）
INSERT INTO eap_enum (id, enumType, code, name) SELECT 'Store', 'StoreType', '01', '门店' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'StoreType' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT 'SpecialCounter', 'StoreType', '02', '专柜' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'StoreType' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name, Position) SELECT '1608', 'PromotionMemberType', '00', '按存货分类', 1 WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'PromotionMemberType' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name, Position) SELECT '1607', 'PromotionMemberType', '01', '按品牌', 2 WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'PromotionMemberType' AND code = '01');
-- 结算方式：程序内置的 微信 999、支付宝 998、扫码支付 995（026 SaveMemberStorageForNewRetail、ProjectStorageBP 按付款码把 995 换成规则所指的）；储值 99、计次储值 94（027 MemberUseSumRpt、IntegralSteadCashDetailRpt 按编码取）；未设银行账户，停用（047 生成门店时每个启用的结算方式都要有银行账户）
INSERT INTO AA_SettleStyle (id, code, name, disabled) SELECT 999, '999', '微信', 1 WHERE NOT EXISTS (SELECT 1 FROM AA_SettleStyle WHERE code = '999');
INSERT INTO AA_SettleStyle (id, code, name, disabled) SELECT 998, '998', '支付宝', 1 WHERE NOT EXISTS (SELECT 1 FROM AA_SettleStyle WHERE code = '998');
INSERT INTO AA_SettleStyle (id, code, name, disabled) SELECT 995, '995', '扫码支付', 1 WHERE NOT EXISTS (SELECT 1 FROM AA_SettleStyle WHERE code = '995');
INSERT INTO AA_SettleStyle (id, code, name, disabled) SELECT 99, '99', '储值', 1 WHERE NOT EXISTS (SELECT 1 FROM AA_SettleStyle WHERE code = '99');
INSERT INTO AA_SettleStyle (id, code, name, disabled) SELECT 94, '94', '计次储值', 1 WHERE NOT EXISTS (SELECT 1 FROM AA_SettleStyle WHERE code = '94');
-- 付款码规则（026 按 Regex.IsMatch(付款码, PatternMode)）：微信付款码 10-15 开头的 18 位数字，支付宝付款码 25-30 开头的 16-24 位数字
INSERT INTO RE_PayCode2SettleRule (SettleStyleCode, PatternMode) SELECT '999', '^1[0-5][0-9]{16}$' WHERE NOT EXISTS (SELECT 1 FROM RE_PayCode2SettleRule WHERE SettleStyleCode = '999');
INSERT INTO RE_PayCode2SettleRule (SettleStyleCode, PatternMode) SELECT '998', '^(2[5-9]|30)[0-9]{14,22}$' WHERE NOT EXISTS (SELECT 1 FROM RE_PayCode2SettleRule WHERE SettleStyleCode = '998');

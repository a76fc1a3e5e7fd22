-- The tables and columns the library's plain-SQL jobs and its session helpers read and write,
-- in Oracle DDL that the SQLite stand-in also accepts. No rows.

-- lastchequeno, Duplicatereceiptchequeno
CREATE TABLE FA_REQTRAN (FIRMNO VARCHAR2(10), FINYEAR NUMBER(4), VOUCHERNO VARCHAR2(20), CBCODE VARCHAR2(10), DRCHQNO VARCHAR2(20), CHQNO VARCHAR2(20), DELETED NUMBER(1) DEFAULT 0);

-- Ldcommon.ldclasslibrary.checklockstatus
CREATE TABLE lockstatus (firmnumber VARCHAR2(10), modulecode VARCHAR2(10), fromdate DATE, todate DATE);

-- Ldcommon.ldclasslibrary.getsetupparameters
CREATE TABLE setupparameters (firmnumber VARCHAR2(10), moduleno NUMBER(4), parametertype NUMBER(4), parametername VARCHAR2(50), parametervalue VARCHAR2(200));

-- Ldcommon.ldclasslibrary.setUserImportFilesstat
CREATE TABLE userimportfilesstat (firmnumber VARCHAR2(10), userid VARCHAR2(20), filedate DATE, filetype VARCHAR2(10), filename VARCHAR2(400), exchangecode VARCHAR2(10), segmentcode VARCHAR2(10),
  errorrecords NUMBER(10), recordsread NUMBER(10), recordswritten NUMBER(10), filesize NUMBER(15), filewritten DATE, batchnumber NUMBER(6), uploadflag NUMBER(1));

-- LdAddon.ldclasslibrary.getExchangeparameter
CREATE TABLE exchangeparameter (firmnumber VARCHAR2(10), exchangeno NUMBER(4), segmentno NUMBER(4), exchangecode VARCHAR2(10), segmentcode VARCHAR2(10), parametername VARCHAR2(50),
  parametercode VARCHAR2(50), parametertype VARCHAR2(20), parametervalue VARCHAR2(400));

-- SebiqtrReport
CREATE TABLE Fundsecuritiessaved (Exchange VARCHAR2(10), securityId VARCHAR2(20), firmnmbr VARCHAR2(10), FundId VARCHAR2(20), Datasourceupdatedby VARCHAR2(20), Effectivedate DATE,
  itlastupdtdate DATE, DATASOURCECD VARCHAR2(10), Quantity NUMBER(18,4), Constituentvalue NUMBER(18,4), Localpricepershare NUMBER(18,4), Conversionrate NUMBER(18,6), Conversiondate DATE,
  SecuritySubType VARCHAR2(20), IncomeAmount NUMBER(18,4), DistributionAmount NUMBER(18,4), Reclassflag NUMBER(1), Costflag NUMBER(1));

-- SebiClientqtrReport
CREATE TABLE MASENRICHINFO (COMPANYCODE VARCHAR2(10), INVESTORID VARCHAR2(20), FIRMNUMBER VARCHAR2(10), BRANCHCODE VARCHAR2(10), SUBBROKERCODE VARCHAR2(10), ACCOUNTTYPE VARCHAR2(2),
  SEBIREGDATE DATE, ENRICHINFOTYPE VARCHAR2(2), DEFAULTFLAG VARCHAR2(1), RISKSTATUS VARCHAR2(20));
CREATE TABLE MASTRADINGMASTER (COMPANYCODE VARCHAR2(10), INVESTORID VARCHAR2(20), FIRMNUMBER VARCHAR2(10), BRANCHCODE VARCHAR2(10), SUBBROKERCODE VARCHAR2(10), SHORTNAME VARCHAR2(100),
  BIRTHINCORPDATE DATE, PANGIRNUMBER VARCHAR2(10), GENNUMBER VARCHAR2(20));
CREATE TABLE MASPERSONALINFO (INVESTORID VARCHAR2(20), CUSTOMERFATHERNAME VARCHAR2(100), CUSTOMERMOTHERNAME VARCHAR2(100), CUSTOMERSPOUSENAME VARCHAR2(100), CUSTOMERCONTACTPERSON VARCHAR2(100),
  CUSTOMERCONSTITUTION VARCHAR2(10));
CREATE TABLE REF_OMAS (CUSTOMERCONSTITUTION VARCHAR2(10), CUSTOMERTITLE VARCHAR2(20));
CREATE TABLE BILINVOICEMASMV (INVESTORID VARCHAR2(20), COMPANYCODE VARCHAR2(10), TRCODE VARCHAR2(20), BILINVDATE DATE, PAYMENTAMOUNT NUMBER(18,2), ENTRYUSER VARCHAR2(20), BATCHNUMBER NUMBER(6),
  MDAPPROVALSTATUS VARCHAR2(1));
CREATE TABLE masvalidsubbroker (firmnumber VARCHAR2(10), userid VARCHAR2(20), subbrokercode VARCHAR2(10));

-- SebiClientFinanceReport
CREATE TABLE RDETL (FIRM_NO VARCHAR2(10), MAIN_CLIENT_CD VARCHAR2(20), SETT_TYPE VARCHAR2(2), SETT_NO VARCHAR2(10), MAIN_AUTHORISE VARCHAR2(20), SCRIP_CD VARCHAR2(20), SERIES VARCHAR2(5),
  ISIN VARCHAR2(12), TRANS_CAT VARCHAR2(5), TRSNO VARCHAR2(20), QTY NUMBER(18), RATE NUMBER(18,4), AMOUNT NUMBER(18,2), TRANS_DT DATE, MAIN_TAGGING_NO VARCHAR2(20), TRANS_NO VARCHAR2(20),
  STT NUMBER(18,2), BILL_NO VARCHAR2(20));
CREATE TABLE RCBILL (FIRM_NO VARCHAR2(10), FIRM_CD VARCHAR2(10), PARTY_CODE VARCHAR2(20), SETT_TYPE VARCHAR2(2), SETT_NO VARCHAR2(10), SETT_CODE VARCHAR2(20), AUTHORISE_BY VARCHAR2(20),
  CONTRACTTYPE NUMBER(2), CONNO VARCHAR2(20), BRANCH_CD VARCHAR2(10), PARENT_CODE VARCHAR2(20), SUB_BROKER VARCHAR2(20), TRADER VARCHAR2(20), NETTRAN_MTM_FALG VARCHAR2(1), BATCH_NO NUMBER(6));
CREATE TABLE RMST (PARTY_CODE VARCHAR2(20), SHORT_NAME VARCHAR2(100), SCHEME_CD VARCHAR2(20));
CREATE TABLE RCONT (FIRM_NO VARCHAR2(10), FIRM_CD VARCHAR2(10), CONNO VARCHAR2(20), SETT_NO VARCHAR2(10), SETT_TYPE VARCHAR2(2), PARTY_CODE VARCHAR2(20), OPTION_TYPE VARCHAR2(2),
  STRIKE_PRICE NUMBER(18,2), EXPIRYDATE DATE, BROKERAGE NUMBER(18,2), TURNOVER_TAX NUMBER(18,2), STAMP_DUTY NUMBER(18,2), TRANS_CHRG NUMBER(18,2), IPFTAX NUMBER(18,2), BROKERAGE_GST NUMBER(18,2),
  EXCHANGE_GST NUMBER(18,2), EXCHANGE_CHARGES NUMBER(18,2), NET_AMOUNT NUMBER(18,2), TOTAL_CHARGES NUMBER(18,2), VAL_PERC NUMBER(9,4));
CREATE TABLE RCTA (FIRM_NO VARCHAR2(10), SETT_NO VARCHAR2(10), SETT_TYPE VARCHAR2(2), TAGGING_NO VARCHAR2(20), TRANS_NO VARCHAR2(20), STT NUMBER(18,2), AUTHORISE_BY VARCHAR2(20), BILL_NO VARCHAR2(20),
  SERIES VARCHAR2(5), CERTNO VARCHAR2(20), DISTINCTIVE_FROM_NO VARCHAR2(20), DISTINCTIVE_TO_NO VARCHAR2(20));
CREATE TABLE SECURITIES (SYMBOL VARCHAR2(20), SERIES VARCHAR2(5));
CREATE TABLE DBUSER1.tmp_UntaggedScheme (scheme_cd VARCHAR2(20), schemecode VARCHAR2(20), party_code VARCHAR2(20));
CREATE TABLE INV.rds_klientplus (party_code VARCHAR2(20), branch_cd VARCHAR2(10), parent_code VARCHAR2(20), sub_broker VARCHAR2(20), trader VARCHAR2(20));
CREATE TABLE INV.rclient_dealer (party_code VARCHAR2(20), sett_type VARCHAR2(2));
CREATE TABLE INV.SETT_MST (SETT_TYPE VARCHAR2(2), NAME VARCHAR2(50));

-- SebiQtrExport
CREATE TABLE FIRM (FIRMNUMBER NUMBER(10), FINANCIALYEAR NUMBER(4), FIRMNAME VARCHAR2(100));
CREATE TABLE propertyw (firmnumber NUMBER(10), lm_fieldname VARCHAR2(50), FIELDVALUE VARCHAR2(200));
CREATE TABLE PROPERTY (lm_fieldname VARCHAR2(50), FIELDVALUE VARCHAR2(200));

-- clientlist
CREATE TABLE DEPO_BALANCE (firmno VARCHAR2(10), nbatchno NUMBER(6), dfileasondate DATE, ccltcode VARCHAR2(20), nclientrefno NUMBER(10), ccategory VARCHAR2(20), ccapaccount VARCHAR2(10),
  cmemberno VARCHAR2(20), carrangementtype VARCHAR2(20), npledged NUMBER(15), isintransit VARCHAR2(1), cisincode VARCHAR2(12), ctagname VARCHAR2(50), ccltcodetag VARCHAR2(50),
  cexchangetagname VARCHAR2(50), cexchangecltcodetag VARCHAR2(50));
CREATE TABLE CLIENT_DETAILS (nclientrefno NUMBER(10), ccltname VARCHAR2(100), pan_gir_no VARCHAR2(10));
CREATE TABLE alternate_scripmaster (caltscripcode VARCHAR2(20), calternatescripname VARCHAR2(100), cbsecode VARCHAR2(20), ncms NUMBER(10), csegment VARCHAR2(10), cscripgroup VARCHAR2(10),
  dissuedate DATE, ndaysholding NUMBER(6), ndaysoutstanding NUMBER(6), npdc NUMBER(6), capprovalid VARCHAR2(20), cextdata VARCHAR2(100), remarks VARCHAR2(200), cmodifyid VARCHAR2(20),
  cbranchcode VARCHAR2(10), cmisparam1 VARCHAR2(50), cmisparam2 VARCHAR2(50), cmisparam3 VARCHAR2(50), cmisparam4 VARCHAR2(50), dmodifydate DATE);
CREATE TABLE alternate_scripday (caltscripcode VARCHAR2(20), cbsecode VARCHAR2(20), drateeffectivedate DATE);
CREATE TABLE batch_upload (firmno VARCHAR2(10), cfilename VARCHAR2(50), cprocessid VARCHAR2(20), file_uploadpath VARCHAR2(400));

-- qfomailmergeclientlist
CREATE TABLE cnt_files_synergy (firmnumber VARCHAR2(10), client_code VARCHAR2(20), title VARCHAR2(20), forename VARCHAR2(50), lastname VARCHAR2(50), retain_units NUMBER(18,4),
  linked_client_a VARCHAR2(20), linked_client_b VARCHAR2(20), linked_acct_no_b VARCHAR2(20), mid_wsa VARCHAR2(20), address_1 VARCHAR2(100), address_2 VARCHAR2(100), address_3 VARCHAR2(100),
  address_4 VARCHAR2(100), address_5 VARCHAR2(100), city VARCHAR2(50), county VARCHAR2(50), post_code VARCHAR2(20), Country VARCHAR2(50), login VARCHAR2(50), password VARCHAR2(50),
  pass_req VARCHAR2(1), maillabelprint VARCHAR2(1), subscribed VARCHAR2(1), marked_for_fup VARCHAR2(1), last_file_update DATE);
CREATE TABLE asi$synergy_cnt (client_code VARCHAR2(20), who_signs_06 VARCHAR2(20));
CREATE TABLE agg_indm_join_synergy_cnt (client_code_sfa VARCHAR2(20), acc_aggreg_id VARCHAR2(20), aid_val_text VARCHAR2(100));
CREATE TABLE sms$client_email (client_code VARCHAR2(20), email_addr VARCHAR2(100));
CREATE TABLE cnt_mailmain (client_code VARCHAR2(20), error_flag VARCHAR2(1), unsubscribed VARCHAR2(1), btch_rg_id NUMBER(6));
CREATE TABLE cnt_mailmergeout (firmnumber VARCHAR2(10), btch_rg_id NUMBER(6), client_code VARCHAR2(20), title VARCHAR2(20), lastname VARCHAR2(50));

-- getClientlist
CREATE TABLE clientmst (firmnumber VARCHAR2(10), clientnumber VARCHAR2(20), clientname VARCHAR2(100), branchcode VARCHAR2(10), branchho VARCHAR2(10), stafforgroup VARCHAR2(10),
  ldregno1 VARCHAR2(30), recordsource VARCHAR2(30), servicedesk VARCHAR2(30), closure VARCHAR2(1));
CREATE TABLE branch (firmnumber VARCHAR2(10), branchcode VARCHAR2(10));
CREATE TABLE branchho (firmnumber VARCHAR2(10), branchho VARCHAR2(10), branchhodesc VARCHAR2(100));
CREATE TABLE spaceobjects (firmnumber VARCHAR2(10), groupname VARCHAR2(30), businessschemaname VARCHAR2(30), businesscomponent VARCHAR2(30));
CREATE TABLE perrorclients (firmnumber VARCHAR2(10), branchcode VARCHAR2(10), processdate VARCHAR2(10), batchnumber NUMBER(6));
CREATE TABLE sh_batch (firmnumber VARCHAR2(10), userid VARCHAR2(20), branchho VARCHAR2(10));

-- findemexport
CREATE TABLE cqddet (firmcode VARCHAR2(10), finyear NUMBER(4), doctypecode VARCHAR2(10), doctypetag VARCHAR2(2), cqdsrl NUMBER(10), cqddno NUMBER(10));
CREATE TABLE risk_master (firmcode VARCHAR2(10), riskno NUMBER(10), mastercode VARCHAR2(20), fathername VARCHAR2(100), isheadoffice VARCHAR2(1), branchcode VARCHAR2(10), location VARCHAR2(50),
  bankid NUMBER(10), additionalbankno NUMBER(10), riskcatgcode VARCHAR2(10), demataccountctnumber VARCHAR2(16));
CREATE TABLE rapa_master (firmcode VARCHAR2(10), riskno NUMBER(10), branchcode VARCHAR2(10), instcode NUMBER(10), instid NUMBER(10));
CREATE TABLE Bankdetails (firmcode VARCHAR2(10), branchcode VARCHAR2(10), finyear NUMBER(4), bankid NUMBER(10), bankin VARCHAR2(100), bankbranch VARCHAR2(100), bankbranchcode VARCHAR2(20),
  bankifsccode VARCHAR2(11), bankaccountno VARCHAR2(30), bankaccounttype VARCHAR2(10), effectivedate DATE, expirydate DATE, cancel NUMBER(1), lowerdenom NUMBER(18,2), higherdenom NUMBER(18,2),
  lowertransamt NUMBER(18,2), highertransamt NUMBER(18,2), lowerphmny NUMBER(18,2), higherphmny NUMBER(18,2), maximumamt NUMBER(18,2), nooftimesinayear NUMBER(6), whethersebimtf NUMBER(1),
  shareholderbankid NUMBER(10), isdefaultbank NUMBER(1), prodorfundshare NUMBER(1));

-- CopyFiletoServer: the stand-in records each call of the procedure as a row, a column an input parameter
CREATE TABLE Stp_ftpserverfileupload (pcFirmnumber VARCHAR2(10), pcFinyear VARCHAR2(9), pdFromdate DATE, pcTmpfilename VARCHAR2(100), pcLocpath VARCHAR2(400), pnBatchnumber NUMBER(6));

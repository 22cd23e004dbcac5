-- Schema of DataBase\invoice.db, the local database of a new install: the tables and columns that
-- the code's SQL reads and writes. invoice.db beside this file is built from it:
--   rm -f invoice.db && sqlite3 invoice.db < invoice.sql
-- Columns the code reads with an (int) cast are "int" (System.Data.SQLite gives them as Int32);
-- flags it stores as 'True'/'False' and dates it writes as text are TEXT. sys_forcerefresh is left
-- out: the main app creates it on first start (its database upgrade step).

CREATE TABLE sys_config (AutoStart TEXT, IsFirstRun TEXT, IsShowGuide TEXT, AutoLogin TEXT, ManagerAutoLogin TEXT,
  CloseMainFormHide TEXT, AutoPopMsg TEXT, RelationTax TEXT, AllowAccessTax TEXT, CerPsw TEXT);
INSERT INTO sys_config (AutoStart, IsFirstRun, IsShowGuide, AutoLogin, ManagerAutoLogin, CloseMainFormHide, AutoPopMsg, RelationTax, AllowAccessTax, CerPsw)
  VALUES ('False', 'True', 'True', 'False', 'False', 'False', 'False', 'CW_YB', 'False', NULL);

CREATE TABLE T_OrgApp (OrgID TEXT, AppID TEXT, AppVer TEXT, LocalState TEXT);

CREATE TABLE T_AppInfo (AppID TEXT, AppVer TEXT, AppName TEXT, AppShowName TEXT, AppIconUrl TEXT, AppPresent TEXT,
  AppSetupSize TEXT, AppSetupUrl TEXT, AppSetupMD5 TEXT, AppVerReleaseDate TEXT, AppInstallPath TEXT, AppDeveloper TEXT,
  AppIsRelation TEXT, AppRelationApps TEXT, AppIsEnable TEXT, AppCloseProcess TEXT, AppNeedPlatformMinVer TEXT,
  AppUpdateLog TEXT, AppThumbnails TEXT, ImageBaseUrl TEXT, chargesFlag TEXT, productType TEXT, isUpgrading TEXT,
  shortcutName TEXT, installationPath TEXT, registryName TEXT, isLocalInstalled TEXT, isDeleteShortcuts TEXT,
  LocalPath TEXT, UpdateTime TEXT);

CREATE TABLE T_OrgAppAuthorize (OrgID TEXT, AppID TEXT, IsCanTry TEXT, IsShowPayButton TEXT, PayButtonText TEXT,
  PayUrl TEXT, IsShowPayHistoryButton TEXT, PayHistoryButtonText TEXT, PayHistoryUrl TEXT, AppAuthorizeText TEXT,
  IsAdventRemind TEXT, IsStartSoftware TEXT, ProductReminder TEXT);

CREATE TABLE SubSoftInfo (clientid TEXT, subname TEXT, subversion TEXT, orgid TEXT, taxid TEXT, product_installpath TEXT,
  productshowname TEXT, productPresent TEXT, productSize TEXT, isenable TEXT, productRelation TEXT, parameter TEXT,
  closeProcess TEXT, productIcon TEXT, subsoftname TEXT, SubSoftversion TEXT, taxpayerno TEXT, productinstallpath TEXT,
  state TEXT);

CREATE TABLE ClientInfo (ClientID TEXT, ClientName TEXT, FileName TEXT, MD5String TEXT, SubSoftVersion TEXT,
  UpGradeMode int, UrlString TEXT, state TEXT);

CREATE TABLE updateInfo (clientID TEXT, clientName TEXT, subSoftVersion TEXT, upgradeMode TEXT, urlString TEXT,
  fileName TEXT, md5String TEXT, subClietntDes TEXT);

CREATE TABLE UserAction (OrgID TEXT, ClientID TEXT, Num int, Flag TEXT);

CREATE TABLE TaxInfo (TaxID TEXT, TaxName TEXT, RegionID TEXT, GroupID TEXT, LegalPerson TEXT, RegistrationType TEXT,
  Address TEXT, ZipCode TEXT, areaName TEXT, OrgId TEXT);

CREATE TABLE S_LastLogin (FTaxpayerID TEXT, FUserCode TEXT, FIsAutoLogin TEXT, FPassword TEXT, FIsLastLogin int,
  UserType int, FIsRememberPwd TEXT, OrgId TEXT, FLastLoginType TEXT);

CREATE TABLE S_User (TaxID TEXT, Experience TEXT);

CREATE TABLE DKLUpdateAppInfo (NSRBH TEXT, YYID TEXT, YYBB TEXT);

CREATE TABLE T_Area (AreaCode TEXT, AreaName TEXT, PAreaCode TEXT, AreaShortName TEXT, CreateUser TEXT, UpdateUser TEXT,
  IsValidate TEXT, CreateTime TEXT, UpdateTime TEXT);

CREATE TABLE T_Group (GroupID TEXT, GroupNum TEXT, GroupName TEXT, GroupType TEXT, GroupShort TEXT, PGroupID TEXT,
  AreaCode TEXT, CreateUser TEXT, UpdateUser TEXT, IsValidate TEXT, CreateTime TEXT, UpdateTime TEXT);

CREATE TABLE Notice (ID TEXT, USERID TEXT, TITLE TEXT, CONTENT BLOB, AREA_CODE TEXT, CREATE_DATE TEXT, EFFECTIVE_DATE TEXT,
  YXBZ TEXT, UPDATE_PERSON TEXT, UPDATE_DATE TEXT, ISFORCE TEXT, CREATE_PERSON TEXT, IsRead TEXT, INFOTYPE TEXT, taxID TEXT,
  SUMMARY TEXT, ISSHOW TEXT, popupType TEXT, windowTitle TEXT, windowUrl TEXT, windowWay TEXT, summaryHtml TEXT,
  UPDATE_STATE TEXT, CreateUser TEXT, UpdateUser TEXT, CreateTime TEXT, UpdateTime TEXT);

CREATE TABLE Information (id TEXT, areaCode TEXT, title TEXT, url TEXT, columnName TEXT, label TEXT, sort TEXT,
  clickAmount TEXT, operatorName TEXT, updateDate TEXT);

CREATE TABLE CommonProblem (ID TEXT, AreaCode TEXT, Title TEXT, Content TEXT, ClickAmount int, CreateDate TEXT,
  Operators TEXT, publishDate TEXT);

CREATE TABLE Advertisement (USERID TEXT, ID TEXT, TITLE TEXT, ADTYPE TEXT, YXBZ TEXT, SORT TEXT, JUMPTYPE TEXT,
  JUMPADDRESS TEXT, NOTE TEXT, JUMPPARAM TEXT, IMGURL TEXT);

CREATE TABLE score_rule_config (id TEXT, rule_name TEXT, user_type TEXT, score int, action TEXT, descrition TEXT,
  compute_rule TEXT, create_date TEXT);

CREATE TABLE SYSTEMPARAMETER (ID TEXT, P_KEY TEXT, P_VALUE TEXT, BZ TEXT, CREATEDATE TEXT);
-- 012 uploads the tax-disk information every 'timer' seconds.
INSERT INTO SYSTEMPARAMETER (ID, P_KEY, P_VALUE, BZ, CREATEDATE) VALUES ('1', 'timer', '300', '税盘信息定时上传间隔（秒）', '2026-01-01 00:00:00');

CREATE TABLE taxdisc (ID TEXT, TaxpayerId TEXT, DiscType TEXT, DiskType TEXT, discNo TEXT, identifying TEXT, IP TEXT,
  Port TEXT, CertificatePwd TEXT, Status TEXT, pwd TEXT, updatedate TEXT, isuploaded TEXT);

CREATE TABLE taxpayer (taxpayerid TEXT, narsbh TEXT);

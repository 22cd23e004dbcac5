-- Schema of DataBase\veltelix.db, the invoice-upload database of 006 (veltelix): upload marks (fpkjmark),
-- settings (syspara: the web service address, pointed at this machine's invoice-service stand-in) and the
-- taxpayer record (taxpayerinfo). veltelix.db beside this file is built from it:
--   rm -f veltelix.db && sqlite3 veltelix.db < veltelix.sql
CREATE TABLE fpkjmark (TaxDeviceNo TEXT, TaxpayerName TEXT, TaxpayerCode TEXT, starttime TEXT, endtime TEXT, ZfStartTime TEXT, ZfEndTime TEXT);
CREATE TABLE syspara (key TEXT PRIMARY KEY, value TEXT);
CREATE TABLE taxpayerinfo (TaxpayerSeq TEXT, TaxpayerCode TEXT, TaxDeviceNo TEXT, TaxpayerName TEXT, TaxpayerAlias TEXT, UpdateDate TEXT);
INSERT INTO syspara VALUES ('webserviceurl', 'http://127.0.0.1:8093/etim/webservice/EtimWebService');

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

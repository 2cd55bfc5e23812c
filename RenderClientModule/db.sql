CREATE TABLE IF NOT EXISTS scenariosanalysis (filename TEXT, "begin" TEXT, "end" TEXT, start TEXT, type TEXT, applications TEXT, settings TEXT, analysis TEXT, unfilelist TEXT, suopath TEXT, path TEXT, fxfile TEXT, maormbpath TEXT, zonetag TEXT, nodetag TEXT, isskip TEXT, filetypename TEXT);
CREATE TABLE IF NOT EXISTS file (name TEXT, fxbegin TEXT, start TEXT, splitlen TEXT, curentline TEXT, startime TEXT, endtime TEXT, md5 TEXT, uploadfilename TEXT, path TEXT, maormbpath TEXT, type TEXT, setting TEXT, zonetag TEXT, nodetag TEXT, isskip TEXT, filetypename TEXT);
CREATE TABLE IF NOT EXISTS downfile (job_id TEXT, filename TEXT, dpath TEXT, "begin" TEXT, "end" TEXT, start TEXT, lenFile TEXT, currentfile TEXT);
CREATE TABLE IF NOT EXISTS LogPageSetting ("begin" TEXT, filename TEXT, value TEXT);
CREATE TABLE IF NOT EXISTS SysSetting (Key TEXT, Value TEXT);
CREATE TABLE IF NOT EXISTS plugins (path TEXT, name TEXT, type TEXT, ischeck TEXT);

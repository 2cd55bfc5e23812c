/*
 * Tests the per-user database behind the client modules without a server or WPF. The tests that
 * touch storage first create a fresh user with TestDb.NewUser, write rows through one model class
 * and read them back through another, so the key of scene or zip name plus its begin stamp must
 * match across ApplicationM, FileModel, UploadM and loginM. The tests also cover how stored status
 * codes turn into display labels, backgrounds and percentages, and how the login reset handles
 * rows left in progress.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using RenderClient.Module;
using Xunit;

namespace RenderClient.Tests
{
    public class ModuleDataTests
    {
        [Fact]
        public void LoginCreatesTheUsersDatabaseOnceAndKeepsItsRows()
        {
            TestDb.NewUser();
            // The database file sits under the app's base directory in Db\<username>\db.sql3, so
            // NewUser must already have set BaseModel.username when this path is built.
            string path = System.AppDomain.CurrentDomain.BaseDirectory + @"Db\" + BaseModel.username + @"\db.sql3";
            Assert.True(File.Exists(path));
            string begin = "";
            ApplicationM am = new ApplicationM();
            // Insert returns the new row's begin stamp through ref; that stamp is half of the key
            // used by the later Select.
            am.Insert("shot.ma", "", "{}", ref begin);
            am.Dispose();

            // A second CreateDataBase for an existing user still reports true and keeps the
            // earlier row, as the count of 1 shows.
            Assert.True(new loginM().CreateDataBase());
            Assert.Equal(1, new ApplicationM().Select("shot.ma", begin).Rows.Count);
        }

        [Fact]
        public void LoginReadsBackTheChosenFoldersAndTheAutoLoginPassword()
        {
            TestDb.NewUser();
            // Login.LoadUser saves the settings with the password when only 自动登陆 is ticked.
            SysSetting settings = new SysSetting();
            settings.TempPath = @"D:\渲染\cache";
            settings.DownloadPath = @"D:\渲染\results";
            settings.UserSetting.autoLogin = true;
            settings.UserSetting.passwd = "secret";
            // All settings are stored as one serialized string under constValue.userKey.
            new SysSetting().Insert(constValue.userKey, new ComMethods().ScriptSerialize(settings));

            // Login.ReadSetting reads the row back at the next start; read as a table here, since
            // Mono's JavaScriptSerializer can't fill SysSetting's collection.
            Dictionary<string, object> saved = new ComMethods().ScriptDeserialize<Dictionary<string, object>>(System.Convert.ToString(new SysSetting().Select(constValue.userKey).Rows[0]["Value"]));
            Assert.Equal(@"D:\渲染\cache", saved["TempPath"]);
            Assert.Equal(@"D:\渲染\results", saved["DownloadPath"]);
            // The nested UserSetting object comes back as a dictionary of its own, and autoLogin
            // stays a boolean rather than text.
            IDictionary user = (IDictionary)saved["UserSetting"];
            Assert.Equal(true, user["autoLogin"]);
            Assert.Equal("secret", user["passwd"]);
        }

        [Fact]
        public void AnalysisRowIsWrittenAndFoundAgain()
        {
            TestDb.NewUser();
            Hashtable ht = new Hashtable();
            ht["fileName"] = "shot.max";
            ht["filepath"] = @"C:\scenes\shot.max";
            ht["outfile"] = @"C:\temp\Upload\1";
            ht["zippath"] = @"C:\temp\Upload\1un\shot.zip";
            ht["type"] = "1";
            string begin = "";

            // An empty begin makes LoadStart add a row and hand back its stamp. In the returned
            // FileM, outfile becomes suopath and zippath becomes path.
            FileM fm = new ApplicationM().LoadStart(ht, ref begin, "STORAGE_WUXI");

            Assert.NotEqual("", begin);
            Assert.Equal("shot.max", fm.filename);
            Assert.Equal(@"C:\temp\Upload\1", fm.suopath);
            Assert.Equal(@"C:\temp\Upload\1un\shot.zip", fm.path);
            Assert.Equal("分析中", fm.start);
            Assert.Equal(Module.constValue.start1, fm.startBackground);

            // A second start of the same row updates it instead of adding one.
            new ApplicationM().UpdateStart(ht, "2", begin);
            string again = begin;
            fm = new ApplicationM().LoadStart(ht, ref again, "STORAGE_WUXI");
            Assert.Equal(begin, again);
            Assert.Equal("分析中", fm.start);
            DataTable dt = new ApplicationM().Select("shot.max", begin);
            Assert.Equal(1, dt.Rows.Count);
            Assert.Equal("STORAGE_WUXI", dt.Rows[0]["zonetag"]);

            // Another scene with the same begin gets a row of its own.
            ht["fileName"] = "room.max";
            // Because the key is name plus begin, a different name with the same begin is a
            // separate row.
            Assert.Equal("room.max", new ApplicationM().LoadStart(ht, ref again, "STORAGE_WUXI").filename);
        }

        [Fact]
        public void FileMShowsTheStoredCodesAsLabels()
        {
            FileM fm = new FileM();
            // No database is needed here: the start setter turns the code into a label and a
            // background. "2" and "3" share the finished label, and "-2" gets neither the
            // analysing nor the finished label.
            fm.start = "2";
            Assert.Equal("完成", fm.start);
            Assert.Equal(Module.constValue.start2, fm.startBackground);
            fm.start = "3";
            Assert.Equal("完成", fm.start);
            fm.start = "-1";
            Assert.Equal(Module.constValue.startF1, fm.startBackground);
            Assert.NotEqual("完成", fm.start);
            fm.start = "-2";
            Assert.NotEqual("分析中", fm.start);
            Assert.NotEqual("完成", fm.start);
        }

        [Fact]
        public void UploadRowKeepsItsChunkCursor()
        {
            TestDb.NewUser();
            FileModel fm = new FileModel { Filename = "shot.zip", fxbegin = "2026/12/14 10:00:00", Splitlen = 4, Start = 1 };
            fm.Insert();

            UploadM row = new UploadM { name = "shot.zip", fxbegin = "2026/12/14 10:00:00" }.SelectCurrent();
            // With 4 chunks the row shows 25% before CurrentLine is set, which is one chunk of
            // four.
            Assert.Equal("25%", row.curentline);
            Assert.Equal("上传中", row.start);

            fm.CurrentLine = 3;
            // A second Insert with the same name and fxbegin updates the row: 3 of 4 chunks gives
            // 75%, and Select still counts one row.
            fm.Insert();
            row = new UploadM { name = "shot.zip", fxbegin = "2026/12/14 10:00:00" }.SelectCurrent();
            Assert.Equal("75%", row.curentline);
            Assert.Equal("4", row.splitlen);
            Assert.Equal(1, new FileModel { Filename = "shot.zip", fxbegin = "2026/12/14 10:00:00" }.Select());
        }

        [Fact]
        public void LoginResetsRowsLeftInProgress()
        {
            TestDb.NewUser();
            string begin = "";
            new ApplicationM().Insert("shot.ma", "", "{}", ref begin);
            new FileModel { Filename = "shot.zip", fxbegin = begin, Splitlen = 2, Start = 1 }.Insert();
            loginM login = new loginM();
            login.AddParameter("@job", "7");
            // This download row is written directly with start '1', as if it were still running.
            login.ExecuteNonQuery("INSERT INTO downfile(job_id,start) VALUES (@job,'1')");

            // UpdateStart resets all three kinds of row: the analysis row to "-1", the upload row
            // to "0" and the download row to "0".
            new loginM().UpdateStart();

            Assert.Equal("-1", new ApplicationM().Select("shot.ma", begin).Rows[0]["start"]);
            Assert.Equal("0", new UploadM { name = "shot.zip", fxbegin = begin }.SelectCurrent().startCode);
            Assert.Equal("0", new loginM().ExecuteScalar("SELECT start FROM downfile"));
        }
    }
}

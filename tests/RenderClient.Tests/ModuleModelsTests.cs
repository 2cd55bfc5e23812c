/*
 * Follows a scene's records through the model classes: analysis, submit for upload, the result
 * download record, and the JSON job list. The Scene helper builds the hashtable that ApplicationM
 * reads and derives every path from the name and begin stamp. Most tests chain writes across
 * several models and read the result back through another one, so they depend on rows sharing the
 * same name-plus-begin key. The last test needs no database and checks only how the job list is
 * read from JSON.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using model.APi;
using model.ResultModel;
using model.TaskModel;
using Newtonsoft.Json;
using RenderClient.Module;
using Xunit;

namespace RenderClient.Tests
{
    public class ModuleModelsTests
    {
        /// <summary>
        /// Example: Scene("a.max", "STORAGE_WUXI", "1") gives outfile C:\temp\Upload\1 and zippath
        /// C:\temp\Upload\1un\a.max.zip, and it carries begin and zonetag for AddAnalysis.
        /// </summary>
        private static Hashtable Scene(string name, string zone, string begin)
        {
            Hashtable ht = new Hashtable();
            ht["fileName"] = name;
            ht["filepath"] = @"C:\scenes\" + name;
            ht["outfile"] = @"C:\temp\Upload\" + begin;
            ht["zippath"] = @"C:\temp\Upload\" + begin + @"un\" + name + ".zip";
            ht["type"] = "1";
            ht["begin"] = begin;
            ht["zonetag"] = zone;
            return ht;
        }

        [Fact]
        public void AnalysedSceneSubmittedForUploadIsFoundByItsZip()
        {
            // This user has no database until CreateDataBase runs a few lines below.
            BaseModel.username = "u" + System.Guid.NewGuid().ToString("N");
            // Made before the user's database exists, so its lookup fails.
            LogPageSetting lps = new LogPageSetting { filename = "shot.ma", nodetag = "NODE_1" };
            // lps keeps its filename and nodetag in memory after the lookup. Update writes them
            // once begin is known, and SubmitTask later copies that nodetag into the upload row.
            lps.Select();
            Assert.True(new loginM().CreateDataBase());
            Hashtable ht = Scene("shot.ma", "STORAGE_WUXI", "");
            // Type "0" is carried through to the upload row's type.
            ht["type"] = "0";
            string begin = "";
            new ApplicationM().LoadStart(ht, ref begin, "STORAGE_WUXI");
            new AnalysisM().UpdateAnalysis("shot.ma", "{\"global\":{}}", begin);
            // The analysis JSON and the settings are stored against the same name and begin, and
            // ScenariosAnalysisFileM.Select gathers them into one FileM.
            new SettingM().Insert("shot.ma", "{\"frameRange\":\"1*10*1\"}", begin);
            lps.begin = begin;
            lps.Update();

            FileM fm = new ScenariosAnalysisFileM().Select("shot.ma", begin);
            Assert.Equal("{\"global\":{}}", fm.analysis);
            new AnalysisM().SubmitTask(fm);
            // A second submit of the same zip replaces its upload row.
            new AnalysisM().SubmitTask(fm);

            // The upload row is keyed by the zip name (scene name plus ".zip"), while maormbpath
            // keeps the scene name.
            UploadM up = new UploadM { name = "shot.ma.zip", fxbegin = begin }.SelectCurrent();
            Assert.Equal(fm.path, up.path);
            Assert.Equal("0", up.type);
            Assert.Equal("shot.ma", up.maormbpath);
            Assert.Equal("STORAGE_WUXI", up.zonetag);
            Assert.Equal("NODE_1", up.nodetag);
            DataTable row = new FileModel { Filename = "shot.ma.zip", fxbegin = begin }.SelectAllCol();
            Assert.Equal(1, row.Rows.Count);
            Assert.Equal("{\"frameRange\":\"1*10*1\"}", row.Rows[0]["setting"]);
            // curentline is empty because no chunk has been sent, and setting holds the SettingM
            // value.
            Assert.True(string.IsNullOrEmpty(System.Convert.ToString(row.Rows[0]["curentline"])));
        }

        [Fact]
        public void AnalysisListIsByZoneAndReanalysisTakesOneWaitingRowAtATime()
        {
            TestDb.NewUser();
            new ApplicationM().AddAnalysis(Scene("a.max", "STORAGE_WUXI", "1"));
            new ApplicationM().AddAnalysis(Scene("b.max", "STORAGE_OTHER", "2"));
            new ApplicationM().AddAnalysis(Scene("c.max", "STORAGE_WUXI", "3"));

            List<FileM> zone = new ScenariosAnalysisFileM().Select("STORAGE_WUXI");
            // Only the STORAGE_WUXI rows are listed, with c.max (begin 3) ahead of a.max (begin
            // 1).
            Assert.Equal(new[] { "c.max", "a.max" }, zone.Select(f => f.filename));

            // The helper is reused here only for the file name; the row is found by that name and
            // the begin stamp passed as the third argument.
            new ApplicationM().UpdateStart(Scene("a.max", "", ""), "-2", "1");
            new ApplicationM().UpdateStart(Scene("c.max", "", ""), "-2", "3");
            // This takes rows whose code is "-2", limited to one. a.max (begin 1) comes first, and
            // its label shows it waiting.
            List<FileM> waiting = new ScenariosAnalysisFileM().Select("-2", 1);
            Assert.Single(waiting);
            Assert.Equal("a.max", waiting[0].filename);
            Assert.Equal("等待分析", waiting[0].start);

            // The row is removed before it is analysed again, so the next tick takes the next one.
            new AnalysisM().DeleteFile(waiting[0]);
            // After the delete, a lookup by a.max's key returns a FileM with an empty filename,
            // while the FileModel count for that key stays 1.
            Assert.Equal("c.max", new ScenariosAnalysisFileM().Select("-2", 1).Single().filename);
            Assert.Equal("", new ScenariosAnalysisFileM().Select("a.max", "1").filename);
            Assert.Equal(1, new FileModel { Filename = "a.max", fxbegin = "1" }.Select());
        }

        [Fact]
        public void ResultDownloadRecordFollowsItsParts()
        {
            TestDb.NewUser();
            DedLineRM dm = new DedLineRM { job_id = "7", jobName = "shot" };
            ResultFileM rfm = new ResultFileM();
            rfm.DedLineRMUpdateStart(dm, "1");
            ResultFileM rf = new ResultFileM { job_id = "7", filename = "shot.zip", dpath = @"D:\dl\shot.zip.tmp", lenFile = "4" };
            // This creates the record for job 7 with lenFile "4". CurrentTask then stores part 2,
            // and DownloadTaskStop marks the record paused.
            rf.DownloadTask(rf);
            rf.curentline = "2";
            rf.CurrentTask(rf, "1");
            rf.DownloadTaskStop(rf);

            ResultFileM row = new ResultFileM().SelectAll().Single();
            Assert.Equal("暂停", row.start);
            Assert.Equal(Module.constValue.startF1, row.startBackground);
            // Part counts stay raw numbers here, unlike the upload row's percentage.
            Assert.Equal("2", row.curentline);
            Assert.Equal("4", row.lenFile);
            Assert.False(string.IsNullOrEmpty(row.begin));

            // Resuming keeps the record and its last part; the thread reads where to go on.
            rfm.DedLineRMUpdateStart(dm, "1");
            // Job id 7 with a null begin still finds the record, and this query returns the raw
            // currentfile and start codes instead of labels.
            DataTable task = rf.SelectDownloadTask("7", null);
            Assert.Equal("2", task.Rows[0]["currentfile"]);
            Assert.Equal("1", task.Rows[0]["start"]);
            rf.curentline = "4";
            rf.CurrentTask(rf, "1");
            // DownEnd marks the record finished and stamps end, and the .tmp path is kept as it
            // was.
            rf.DownEnd(rf);

            row = new ResultFileM().SelectAll().Single();
            Assert.Equal("完成", row.start);
            Assert.Equal(Module.constValue.start2, row.startBackground);
            Assert.Equal(@"D:\dl\shot.zip.tmp", row.dpath);
            Assert.False(string.IsNullOrEmpty(row.end));
        }

        [Fact]
        public void SingleStreamDownloadKeepsItsBytesInTheSameRecord()
        {
            TestDb.NewUser();
            ResultDataModel data = new ResultDataModel { job_id = "9", fileName = "r.zip", localpath = @"D:\dl\r.zip", begin = "b", statusValue = "1", curentline = "0", totalLength = "0" };
            ResultDataLocalDBModel db = new ResultDataLocalDBModel();
            // A single-stream result is written where ResultFileM.SelectAll reads it, and
            // statusValue "1" shows the downloading label.
            db.InsertResult(data);
            Assert.Equal("下载中", new ResultFileM().SelectAll().Single().start);

            data.statusValue = "2";
            // DownEnd overwrites curentline and lenFile with the byte counts passed in, here 100
            // of 100.
            db.DownEnd(data, "100", "100");
            ResultFileM row = new ResultFileM().SelectAll().Single();
            Assert.Equal("完成", row.start);
            Assert.Equal("100", row.curentline);
            Assert.Equal("100", row.lenFile);
        }

        [Fact]
        public void JobListReadsNumbersAsTextAndStartsEmpty()
        {
            List<TaskDataModel> list = JsonConvert.DeserializeObject<List<TaskDataModel>>(
                "[{\"uid\":\"7\",\"taskname\":\"shot\",\"cost\":1.5,\"status\":\"QTASK_STATUS_COMPLETED\",\"create_time\":1700000000,\"progress\":100}]");
            // JSON numbers such as create_time and cost 1.5 are read into string fields.
            Assert.Equal("1700000000", list[0].create_time);
            Assert.Equal("1.5", list[0].cost);
            // A new TaskDataModelNotify has an empty collection that can be enumerated.
            Assert.Empty(new TaskDataModelNotify().TaskDataModel.ToList());
        }
    }
}

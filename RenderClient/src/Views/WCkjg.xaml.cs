/*
 * Runs a WPF dialog in one of three modes, chosen by the constructor and stored by InitData:
 * analysis results for one file (0), results for several files shown as tabs (1), or render-task
 * setup for one uploaded file (2), either as a normal task or as a pre-render. InitData fills the
 * controls from local database rows and from the plugin catalogue in constValue. Changing the
 * version combo rebuilds the plugin grid, and dgPlugIn_LoadingRow may tick rows as they load.
 * btnSubmit_Click writes node tags for the chosen files; btnSave_Click validates the form and
 * stores the setting; both close with DialogResult true. The lps field holds the last saved
 * setting read by InitialSetting or DmaxRequest, and later handlers reuse it; static ComMethods
 * fields carry the pre-render frame choice beyond the dialog.
 */
using Microsoft.CSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenderClient.Control;
using RenderClient.Module;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenderClient.Views
{

    public partial class WCkjg : Window
    {
        /// <summary>
        /// Holds the type last passed to InitData; btnSubmit_Click branches on it to handle one
        /// file or the whole list.
        /// </summary>
        public int DisplayMode { get; set; }
        /// <summary>
        /// 0 for the task-configuration title and 1 for the pre-render title; only the UploadM
        /// constructor sets it, so the other constructors leave it at 0. btnSave_Click uses it to
        /// choose which frame checks apply.
        /// </summary>
        public int PreRender { get; set; }
        /// <summary>
        /// Copied from TackSetting.Frame at the end of InitData. btnSave_Click converts both with
        /// Convert.ToInt32, where a null string gives 0 and non-numeric text throws.
        /// </summary>
        public string StartFrame { get; set; }
        public string EndFrame { get; set; }
        /// <summary>
        /// Built by btnSave_Click from the filled pre-render boxes, each value followed by a comma,
        /// e.g. "10,20,"; the trailing comma is trimmed only when it is stored.
        /// </summary>
        public string StrPr { get; set; }

        /// <summary>
        /// Stays true unless the pre-render constructor finds a saved setting through
        /// DbReadSettings.
        /// </summary>
        public bool IsSettingsNull { get; set; } = true;

        /// <summary>
        /// cmds deserializes saved JSON settings; sabu reads and writes the per-file log settings.
        /// </summary>
        ComMethods cmds = new ComMethods();
        ScenariosAnalysisBu sabu = new ScenariosAnalysisBu();

        /// <summary>
        /// The file being shown or configured. In mode 1, InitData points it at each list item in
        /// turn so FkConvertData reads that item, and it is left on the last item.
        /// </summary>
        private FileM _SelectFileM = new FileM();
        private List<FileM> _SelectFileMList = new List<FileM>();
        private ScenariosAnalysisM _Scenariosdata = new ScenariosAnalysisM();
        /// <summary>
        /// Filled by FkConvertData through ParsingJson and handed to a UCDataScreen; mode 1
        /// replaces it after each tab so tabs do not share rows.
        /// </summary>
        private ObservableCollection<CkJgFkM> ckjgFm = new ObservableCollection<CkJgFkM>();
        /// <summary>
        /// Render-mode choices gathered by btnSave_Click and RenderingSetting_Click, then stored
        /// with the pre-render setting or passed to LogDmaxSettingUpdate.
        /// </summary>
        public model.LightRenderModel lrm = new model.LightRenderModel();

        /// <summary>
        /// Last saved setting, deserialized by InitialSetting or DmaxRequest; it stays a fresh
        /// instance when no saved value exists. btnRjbb_SelectionChanged reads its PlugIn list and
        /// RenderingSetting_Click its photon size; MayaRequest uses its own local variable instead.
        /// </summary>
        LogPageSetting lps = new LogPageSetting();
        /// <summary>
        /// Assigned only by DmaxRequest; otherwise empty, so btnRjbb_SelectionChanged takes its
        /// no-saved-setting branch for 3dsMax plugins.
        /// </summary>
        public DataTable dtlog = new DataTable();

        /// <summary>
        /// Names of files that btnSubmit_Click skipped because their settings say not to render the
        /// final image; public so the caller can read it after the dialog closes.
        /// </summary>
        public List<string> ErrFileName = new List<string>() { };

        /// <summary>
        /// Opens the analysis-result view for one file; the window title is set before InitData(0)
        /// builds the content.
        /// </summary>
        public WCkjg(FileM SelectFileML, ScenariosAnalysisM ScenariosdataL)
        {
            InitializeComponent();

            this._SelectFileM = SelectFileML;
            this._Scenariosdata = ScenariosdataL;
            this.formtitle.Content = "分析结果";
            InitData(0);
        }

        /// <summary>
        /// Opens task setup for an uploaded file: titletype 0 gives the normal task-configuration
        /// view, and any other value gives the pre-render view. Both end in InitData(2).
        /// </summary>
        public WCkjg(UploadM SelectUploadM, ScenariosAnalysisM ScenariosdataL, int titletype)
        {
            InitializeComponent();
            this._Scenariosdata = null;

            // Only the name, begin, type and skip flag of the upload record are carried over,
            // since InitData(2) and the handlers read only these from the FileM.
            var sfm = new FileM();
            sfm.filename = SelectUploadM.name;
            sfm.begin = SelectUploadM.fxbegin;
            sfm.type = SelectUploadM.type;
            sfm.isskip = SelectUploadM.isskip;
            this._SelectFileM = sfm;

            this._Scenariosdata = ScenariosdataL;
            // Setup mode saves through btnSave rather than btnSubmit, and shows the task grid in
            // place of the results grid.
            btnSave.Visibility = Visibility.Visible;
            gridScreen.Visibility = Visibility.Collapsed;
            gridTaskSet.Visibility = Visibility.Visible;
            btnSubmit.Visibility = Visibility.Collapsed;

            // The checkbox for removing pre-rendered frames starts unticked, so a tick left by an
            // earlier dialog is cleared before this file's job is set up.
            ComMethods.fromisck = false;

            if (titletype == 0)
            {
                PreRender = 0;
                this.formtitle.Content = "任务配置信息";

                var fileModel = new FileModel() { Filename = SelectUploadM.name, fxbegin = SelectUploadM.fxbegin };

                // The local FileModel row supplies the uploaded file's stored name used as the
                // server key; at least one row must exist for this file and begin value.
                var fileHash = Convert.ToString(fileModel.SelectAllCol().Rows[0]["uploadfilename"]);

                var prRequest = new RestRequest(Method.GET);

                // Asks the server for the pre-render camera frames of this file, using
                // constValue.DedLine as the base address.
                var prClient = new RestClient(constValue.DedLine + "/qtask/prerendercameraframes/file_uid/"
                    + fileHash);

                // Token and user id headers are added only when they are set, so an anonymous
                // request is still sent.
                if (!string.IsNullOrEmpty(UserMcs.token))
                {
                    prRequest.AddHeader("token", UserMcs.token);
                }
                if (!string.IsNullOrEmpty(UserMcs.userId))
                {
                    prRequest.AddHeader("userid", UserMcs.userId);
                }


                var cmds = new ComMethods();


                // The request runs synchronously while the window is being built, so the dialog
                // appears only after the server answers.
                IRestResponse response = prClient.Execute(prRequest);


                // Only a 200 answer is parsed; any other status disables the option to drop
                // pre-rendered frames.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var frameInfo = cmds.ScriptDeserialize<Hashtable>(response.Content);
                    // At least three comma-separated frames are required, e.g. "1,50,100". The
                    // Split count is lifted through ?., so a missing "frames" entry compares
                    // null >= 3, which is false, and leaves the checkbox disabled.
                    if (frameInfo["frames"]?.ToString().Split(',').Count() >= 3)
                    {
                        // Stores frames and camera joined by "|", e.g. frames "1,50,100" and
                        // camera value "cam1" give "1,50,100|cam1", for use after the dialog when
                        // fromisck is set.
                        ComMethods.keyframearr = frameInfo["frames"]?.ToString() + "|" + frameInfo["carema"];

                        ckisdeleteframe.IsEnabled = true;
                        // The checkbox label shows the frame list in parentheses so the user sees
                        // which frames would be removed.
                        ckisdeleteframe.Content = string.Format("去掉预渲染的帧({0})", frameInfo["frames"]);
                    }


                }
                else
                {
                    ckisdeleteframe.IsEnabled = false;
                }



            }
            else
            {
                // Pre-render view: the extra selection area is hidden and the pre-render frame
                // area is shown.
                PreRender = 1;
                this.formtitle.Content = "预渲染";
                this.moreSelect.Visibility = Visibility.Collapsed;
                this.topxyline.Visibility = Visibility.Visible;
                this.gdprerender.Visibility = Visibility.Visible;

                // The frame range inputs start locked and are unlocked only when no saved setting
                // exists.
                this.tbxBeginFrameRange.IsEnabled = false;
                this.tbxEndFrameRange.IsEnabled = false;
                this.tbxinterval.IsEnabled = false;


                var sab = new ScenariosAnalysisBu();
                // Looks up the saved setting by file name and analysis begin value.
                var setting = sab.DbReadSettings(SelectUploadM.name, SelectUploadM.fxbegin);
                if (setting != null)
                {
                    IsSettingsNull = false;
                    // FrameRange yields one to three values that fill prTop, pr and prEnd and set
                    // which boxes show. For two values, e.g. "1" and "100", prTop is "1", prEnd is
                    // "100" and the middle box is hidden. Any other count leaves the record
                    // unchanged but it is still bound.
                    string[] frames = sab.FrameRange(setting.frameRange);
                    if (frames.Length == 1)
                    {
                        SelectUploadM.prTop = frames[0];
                        SelectUploadM.prTopVisibility = "Visible";
                        SelectUploadM.prVisibility = "Collapsed";
                        SelectUploadM.prEndVisibility = "Collapsed";
                    }
                    else
                    if (frames.Length == 2)
                    {

                        SelectUploadM.prTop = frames[0];
                        SelectUploadM.prTopVisibility = "Visible";
                        SelectUploadM.prVisibility = "Collapsed";
                        SelectUploadM.prEndVisibility = "Visible";
                        SelectUploadM.prEnd = frames[1];

                    }
                    else if (frames.Length == 3)
                    {
                        SelectUploadM.prTop = frames[0];
                        SelectUploadM.prTopVisibility = "Visible";
                        SelectUploadM.prVisibility = "Visible";
                        SelectUploadM.pr = frames[1];
                        SelectUploadM.prEnd = frames[2];
                        SelectUploadM.prEndVisibility = "Visible";
                    }
                    wpPreRender.DataContext = SelectUploadM;
                }
                else
                {
                    // With no saved setting the user must type the frame range, so the three range
                    // inputs are unlocked.
                    IsSettingsNull = true;

                    this.tbxBeginFrameRange.IsEnabled = true;
                    this.tbxEndFrameRange.IsEnabled = true;
                    this.tbxinterval.IsEnabled = true;
                }

            }

            InitData(2);
        }

        /// <summary>
        /// Opens results for several files; InitData(1) adds one tab per finished file.
        /// </summary>
        public WCkjg(List<FileM> SelectFileMLList, ScenariosAnalysisM ScenariosdataL)
        {
            InitializeComponent();
            this._SelectFileMList = SelectFileMLList;
            this._Scenariosdata = ScenariosdataL;
            InitData(1);
        }

        /// <summary>
        /// The three public properties expose the same fields the constructors set, so callers can
        /// read the file, list and scenario data after the dialog closes.
        /// </summary>
        public FileM SelectFileM
        {
            get { return _SelectFileM; }
            set { _SelectFileM = value; }
        }

        public List<FileM> SelectFileMList
        {
            get { return _SelectFileMList; }
            set { _SelectFileMList = value; }
        }

        public ScenariosAnalysisM Scenariosdata
        {
            get { return _Scenariosdata; }
            set { _Scenariosdata = value; }
        }


        /// <summary>
        /// 装换成检查反馈界面信息
        /// </summary>
        /// <param name="plugInMessage"></param>
        private void FkConvertData(List<string> plugInMessage)
        {
            // Reads the "analysis" column of the first ApplicationM row for this file and begin
            // value; with no row or an empty value, ckjgFm is left unchanged.
            ApplicationM application = new ApplicationM();
            DataTable dbresult = new DataTable();
            dbresult = application.Select(_SelectFileM.filename, _SelectFileM.begin);

            string resultevent = "";
            if (dbresult.Rows.Count > 0)
            {
                resultevent = Convert.ToString(dbresult.Rows[0]["analysis"]);
            }

            if (!string.IsNullOrEmpty(resultevent))
            {
                ParsingJson(ckjgFm, resultevent);
            }
        }
        /// <summary>
        /// 解析JSON
        /// </summary>
        /// <param name="ckjgFm"></param>
        /// <param name="analysisstr"></param>
        private void ParsingJson(ObservableCollection<CkJgFkM> ckjgFm, string analysisstr)
        {
            // The analysis text must be a JSON object; each top-level key becomes one CkJgFkM
            // entry, and its value is turned back into text and parsed again, so it must be an
            // object too.
            Hashtable ht = JsonConvert.DeserializeObject<Hashtable>(analysisstr);
            foreach (var key in ht.Keys)
            {
                CkJgFkM entry = new CkJgFkM();
                entry.Title = key.ToString();
                Hashtable section = JsonConvert.DeserializeObject<Hashtable>(ht[key].ToString());

                // The "global" section only gives a found/all count. With allFiles 10 and
                // missingFiles 3, Description is "7/10"; if either value is missing or empty,
                // Description stays unset.
                if (key.Equals("global"))
                {
                    if (!string.IsNullOrEmpty(section["missingFiles"]?.ToString()) &&
                        !string.IsNullOrEmpty(section["allFiles"]?.ToString()))
                        entry.Description = (Convert.ToInt32(section["allFiles"]) - Convert.ToInt32(section["missingFiles"])).ToString() + "/" + section["allFiles"];

                    // Global gets an empty detail list, so the result view has a collection to
                    // bind even though there are no per-file rows.
                    entry.Details = new ObservableCollection<CkJgFkMDetails>();
                    ckjgFm.Add(entry);
                }
                else
                {
                    // In other sections the "summary" key gives the count in the same found/all
                    // form, and every other key holds an array of file records.
                    foreach (var keyJson in section.Keys)
                    {
                        if (keyJson.Equals("summary"))
                        {
                            Hashtable summary = JsonConvert.DeserializeObject<Hashtable>(section[keyJson].ToString());
                            if (!string.IsNullOrEmpty(summary["missingFiles"]?.ToString()) &&
                                        !string.IsNullOrEmpty(summary["allFiles"]?.ToString()))
                                entry.Description = (Convert.ToInt32(summary["allFiles"]) - Convert.ToInt32(summary["missingFiles"])).ToString() + "/"
                                    + summary["allFiles"];
                        }
                        else
                        {
                            JArray files = JsonConvert.DeserializeObject<JArray>(section[keyJson].ToString());
                            for (int i = 0; i < files.Count(); i++)
                            {
                                CkJgFkMDetails detail = new CkJgFkMDetails();
                                // Each record needs a checkResult value, since it is compared with
                                // Equals; "missing" marks the row with ExistType 1 and the startF1
                                // colour, and any other result gives ExistType 0.
                                var checkResult = files[i]["checkResult"]?.ToString();
                                detail.Description = files[i]["filename"]?.ToString();
                                detail.Exist = checkResult;
                                if (checkResult.Equals("missing"))
                                {
                                    detail.ExistType = 1;
                                    detail.ExistForeground = RenderClient.Module.constValue.startF1;
                                }
                                else
                                    detail.ExistType = 0;

                                entry.Details.Add(detail);
                            }
                        }
                    }
                    // The entry is added only after all keys of its section have been read, so its
                    // count and rows are complete.
                    ckjgFm.Add(entry);
                }
            }

        }

        /// <summary>
        /// 初始化Data
        /// type = 0  分析错误检查
        /// type = 1  多个素材分析结果
        /// type = 2  单一素材配置
        /// </summary>
        private void InitData(int type)
        {
            // Recorded so btnSubmit_Click knows whether to act on one file or on the list.
            DisplayMode = type;
            if (type == 0)
            {
                List<string> plugmessage = new List<string>();

                if (_SelectFileM != null)
                {
                    // Results are shown only when the file's status text equals the finished
                    // status; otherwise a message box appears and nothing is added.
                    if (!_SelectFileM.start.Equals("完成"))
                    {
                        MessageBox.Show("当前正在分析中，请等分析完成后再查看结果。");

                    }
                    else
                    {

                        FkConvertData(plugmessage);

                        // Only one file is shown, so the tab control is hidden and the result view
                        // goes straight into the panel.
                        UCDataScreen dataScreen = new UCDataScreen(ckjgFm);
                        panelScreen.Children.Add(dataScreen);
                        tabScreen.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else if (type == 1)
            {
                foreach (var item in _SelectFileMList)
                {

                    // FkConvertData reads _SelectFileM, so it must point at the current item
                    // before the call.
                    this._SelectFileM = item;
                    List<string> plugmessage = new List<string>();

                    if (item != null)
                    {
                        if (!item.start.Equals("完成"))
                        {
                            MessageBox.Show("当前正在分析中，请等分析完成后再查看结果。");

                        }
                        else
                        {

                            FkConvertData(plugmessage);

                            UCDataScreen dataScreen = new UCDataScreen(ckjgFm);

                            // Each finished file gets its own tab headed by its file name, styled
                            // from the SettingTabItemStyle resource.
                            TabItem tabitem = new TabItem()
                            {
                                Header = item.filename,
                                Height = 30,
                                Style = this.FindResource("SettingTabItemStyle") as Style
                            };
                            StackPanel sp = new StackPanel();
                            sp.Children.Add(dataScreen);
                            tabitem.Padding = new Thickness(10, 0, 10, 0);
                            tabitem.Background = null;
                            tabitem.BorderThickness = new Thickness(1, 1, 0, 1);

                            // Tabs have no right border so neighbours share one edge; only the
                            // last item in the list gets a full border.
                            if (_SelectFileMList.Last().Equals(item))
                            {
                                tabitem.BorderThickness = new Thickness(1, 1, 1, 1);
                            }

                            tabitem.Content = sp;
                            tabScreen.Items.Add(tabitem);

                            // A new collection ensures the next file's rows do not land in the
                            // view already attached to this tab.
                            ckjgFm = new ObservableCollection<CkJgFkM>();

                        }
                    }
                }
            }
            else
            {
                List<string> plugmessage = new List<string>();

                if (_SelectFileM != null)
                {
                    // Skip flag "0" with type "0" is the Maya setup: block rendering, output
                    // format and render type are hidden, the layer grid is shown, and the lens
                    // label and grid shrink to one row.
                    if (_SelectFileM.isskip.Equals("0") && _SelectFileM.type.Equals("0"))
                    {
                        lblblockrendering.Visibility = Visibility.Collapsed;
                        lbloutputformat.Visibility = Visibility.Collapsed;
                        lblrendertype.Visibility = Visibility.Collapsed;

                        cbxblockrendering.Visibility = Visibility.Collapsed;
                        cbxoutputformat.Visibility = Visibility.Collapsed;
                        wprendertype.Visibility = Visibility.Collapsed;
                        Grid.SetRowSpan(lblLens, 1);
                        Grid.SetRowSpan(dgLens, 1);

                        lbllayer.Visibility = Visibility.Visible;
                        dglayer.Visibility = Visibility.Visible;


                        MayaRequest(plugmessage, _SelectFileM);
                    }
                    else if (_SelectFileM.isskip.Equals("0") && _SelectFileM.type.Equals("1"))
                    {
                        // Skip flag "0" with type "1" is the 3dsMax setup.
                        DmaxRequest(plugmessage, _SelectFileM);
                    }
                    else
                    {
                        // Any other combination, such as a pre-render file with skip flag "1",
                        // restores the last saved setting if one exists; otherwise it clears the
                        // data context and offers only the version list.
                        var settingdt = sabu.LogSettingSelect(_SelectFileM);
                        if (settingdt.Rows.Count > 0)
                        {
                            InitialSetting(settingdt, _SelectFileM);
                        }
                        else
                        {
                            this.DataContext = null;
                            InitialCombox();
                        }
                    }
                }


            }

            // Runs after every mode, so _Scenariosdata must not be null here; the frame read from
            // the scene seeds StartFrame and EndFrame for btnSave_Click.
            if (this._Scenariosdata.TackSetting.Frame != null)
            {
                //绑定动画中读取的帧设置
                StartFrame = this._Scenariosdata.TackSetting.Frame.Begin;
                EndFrame = this._Scenariosdata.TackSetting.Frame.End;
            }
        }

        //初始化combox，多帧文件没有修改提交任务时
        private void InitialCombox()
        {
            // Builds the version list from constValue.serverPlugins, where each entry maps an
            // application key to plugin names, each with an array of version records.
            List<PluginsNr> plslist = new List<PluginsNr>();
            foreach (DictionaryEntry item in constValue.serverPlugins)
            {
                Dictionary<string, object> plugindict = (Dictionary<string, object>)item.Value;
                foreach (var itemname in plugindict.Keys)
                {
                    for (int i = 0; i < ((object[])plugindict[itemname]).Length; i++)
                    {
                        PluginsNr plsi = new PluginsNr();
                        plsi.name = itemname;
                        var dictobj = (Dictionary<string, object>)((object[])plugindict[itemname])[i];
                        foreach (var itemv in dictobj)
                        {
                            // "x64" is removed from appVersion and the rest trimmed, e.g. "2018
                            // x64" becomes "2018", which then gets the application prefix.
                            if (itemv.Key.Equals("version"))
                                plsi.version = Convert.ToString(itemv.Value);
                            else if (itemv.Key.Equals("appVersion"))
                                plsi.appVersion = Convert.ToString(itemv.Value).Replace("x64", "").Trim();
                        }
                        // Only the "maya" and "3dsMax" keys produce entries; Maya versions get the
                        // "maya " prefix and 3dsMax versions get constValue.dmax.
                        if (item.Key.Equals("maya"))
                        {
                            plsi.appVersion = "maya " + plsi.appVersion;
                            plslist.Add(plsi);
                        }
                        else if (item.Key.Equals("3dsMax"))
                        {
                            plsi.appVersion = constValue.dmax + plsi.appVersion;
                            plslist.Add(plsi);
                        }
                    }
                }
            }
            // Distinct removes versions repeated across plugins; the list is set as the combo's
            // DataContext, not its ItemsSource.
            btnRjbb.DataContext = plslist.Select(m => m.appVersion).Distinct();
        }

        //初始化上次配置信息
        private void InitialSetting(DataTable dtlog, FileM fm)
        {
            // Reads the "value" column of the first row, so the caller must pass a table with at
            // least one row; an empty value skips all restoring but still binds _Scenariosdata.
            string val = Convert.ToString(dtlog.Rows[0]["value"]);
            if (!string.IsNullOrEmpty(val))
            {
                lps = cmds.ScriptDeserialize<LogPageSetting>(val);
                //预渲染帧
                if (!string.IsNullOrEmpty(lps.PrerenderingFrame))
                {
                    var um = new UploadM();
                    // Saved pre-render frames fill the boxes in order, e.g. "1,50,100" gives prTop
                    // 1, pr 50 and prEnd 100; two values fill prTop and pr.
                    var value = lps.PrerenderingFrame.Split(',');

                    if (value.Length == 1)
                    {
                        um.prTop = value[0];
                    }
                    else if (value.Length == 2)
                    {
                        um.prTop = value[0];
                        um.pr = value[1];
                    }
                    else if (value.Length == 3)
                    {
                        um.prTop = value[0];
                        um.pr = value[1];
                        um.prEnd = value[2];
                    }

                    wpPreRender.DataContext = um;
                }

                //节点数量和软件版本
                _Scenariosdata.TackSetting.CheckNum = lps.cpu;

                ObservableCollection<string> versionlist = null;

                // The version list comes from the catalogue of the file's application; a type
                // other than "0" or "1" leaves the list null.
                if (fm.type.Equals("0"))
                {
                    versionlist = new ObservableCollection<string>(constValue.pjm.maya.Select(p => p.appVersion).Distinct().ToList());
                }
                else if (fm.type.Equals("1"))
                {
                    versionlist = new ObservableCollection<string>(constValue.pjm.dsMax.Select(p => p.appVersion).Distinct().ToList());
                }


                btnRjbb.ItemsSource = versionlist;
                _Scenariosdata.TackSetting.VersionCurrent = lps.Version;

                //加载场景
                foreach (var item in lps.Scene)
                {
                    // Each saved scene name marks the first scene with the same name as selected;
                    // saved names with no match are ignored.
                    foreach (var item1 in _Scenariosdata.TackSetting.Scene)
                    {
                        if (item1.Scene == item)
                        {
                            item1.start = "True";
                            break;
                        }
                    }
                }

                //帧范围
                FrameM frame = new FrameM();
                frame.Begin = lps.Frame.Begin;
                frame.End = lps.Frame.End;
                _Scenariosdata.TackSetting.Frame = frame;
                _Scenariosdata.TackSetting.FrameSpace = lps.Frame.FrameSpace;

                _Scenariosdata.TackSetting.With = lps.With;
                _Scenariosdata.TackSetting.Hight = lps.Hight;

                //rx6渲染模式
                foreach (var item in wpPhotonRendering.Children)
                {
                    // The radio button whose Tag equals the saved render type is checked;
                    // "render_photons" also shows the photon settings button.
                    RadioButton rbn = item as RadioButton;
                    if (rbn.Tag.ToString().Equals(lps.LightRenderModel.rendertype))
                    {
                        if (rbn.IsChecked != true)
                        {
                            rbn.IsChecked = true;
                            if (rbn.Tag.ToString().Equals("render_photons"))
                            {
                                RenderingSetting.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }

                // Output format and block rendering are restored by text, so a saved value that is
                // not in the combo lists is not selected.
                cbxoutputformat.Text = lps.LightRenderModel.outputformaty;
                cbxblockrendering.Text = lps.LightRenderModel.blockrendering;


            }

            // Binding happens even when no saved value was found, so the form still shows the
            // analysed settings.
            this.DataContext = _Scenariosdata;
        }

        //Dmax初始化
        private void DmaxRequest(List<string> plugInMessage, FileM wm)
        {
            // Loads the analysed 3dsMax settings into _Scenariosdata, then overlays the saved
            // setting if there is one.
            var sda = new ScenariosAnalysisBu();
            _Scenariosdata.FileName = wm.filename;

            // The version list is set before the database read, so it lists every 3dsMax version
            // in the catalogue.
            btnRjbb.ItemsSource = new ObservableCollection<string>(constValue.pjm.dsMax.Select(p => p.appVersion).Distinct().ToList());

            sda.DmaxSelectDbLog(wm.filename, _Scenariosdata, wm.begin);
            // Stored in the field so btnRjbb_SelectionChanged can later tell whether a saved
            // setting exists.
            dtlog = sda.LogSettingSelect(wm);

            // Filtered on the version set by DmaxSelectDbLog, before the saved version replaces it
            // below, so the grid lists plugins of the analysed version.
            var maxPlugins = new ObservableCollection<PluginsNr>(constValue.pjm.dsMax.Where(p =>
                        p.appVersion == _Scenariosdata.TackSetting.VersionCurrent).ToList());

            if (dtlog.Rows.Count > 0)
            {
                string val = Convert.ToString(dtlog.Rows[0]["value"]);
                if (!string.IsNullOrEmpty(val))
                {
                    // Kept in the lps field, unlike MayaRequest, so later version changes and the
                    // photon dialog can read it.
                    lps = cmds.ScriptDeserialize<LogPageSetting>(val);

                    _Scenariosdata.TackSetting.CheckNum = lps.cpu;
                    _Scenariosdata.TackSetting.VersionCurrent = lps.Version;



                    // The plugin grid is rebuilt only when a saved value exists; each catalogue
                    // plugin is ticked if its "name version" text appears in the saved list.
                    ObservableCollection<PlugInM> plst = new ObservableCollection<PlugInM>();

                    foreach (var ps in maxPlugins)
                    {
                        PlugInM plmt = new PlugInM();
                        plmt.PlugIn = ps.name + " " + ps.version;

                        // A lowercase "true" is used here and "True" in MayaRequest. The
                        // upper-case comparison in btnSave_Click accepts both.
                        string qx = "false";
                        List<string> itch = lps.PlugIn.Where(item => item == plmt.PlugIn).ToList();
                        if (itch != null && itch.Count > 0)
                        {
                            qx = "true";
                        }

                        plmt.CurrentPlugIn = qx;

                        plst.Add(plmt);
                    }

                    dgPlugIn.ItemsSource = plst;

                    foreach (var item in lps.Scene)
                    {
                        foreach (var item1 in _Scenariosdata.TackSetting.Scene)
                        {
                            if (item1.Scene == item)
                            {
                                item1.start = "True";
                                break;
                            }
                        }
                    }
                    //帧范围
                    FrameM frame = new FrameM();
                    frame.Begin = lps.Frame.Begin;
                    frame.End = lps.Frame.End;
                    _Scenariosdata.TackSetting.Frame = frame;
                    _Scenariosdata.TackSetting.FrameSpace = lps.Frame.FrameSpace;

                    _Scenariosdata.TackSetting.With = lps.With;
                    _Scenariosdata.TackSetting.Hight = lps.Hight;


                    //rx6渲染模式
                    foreach (var item in wpPhotonRendering.Children)
                    {
                        RadioButton rbn = item as RadioButton;
                        if (rbn.Tag.ToString().Equals(lps.LightRenderModel.rendertype))
                        {
                            if (rbn.IsChecked != true)
                            {
                                rbn.IsChecked = true;
                                if (rbn.Tag.ToString().Equals("render_photons"))
                                {
                                    RenderingSetting.Visibility = Visibility.Visible;
                                }

                                // Photon modes allow only five image formats, so the output list
                                // is rebuilt to match PhotonRendering_Click.
                                if (rbn.Tag.Equals("local_photons") || rbn.Tag.Equals("render_photons"))
                                {
                                    cbxoutputformat.Items.Clear();

                                    foreach (var strtype in new string[] { "tga", "tif", "jpg", "png", "exr" })
                                    {
                                        ComboBoxItem cbxItem = new ComboBoxItem();
                                        cbxItem.Content = strtype;
                                        this.cbxoutputformat.Items.Add(cbxItem);
                                    }
                                }

                            }
                        }
                    }


                    cbxoutputformat.Text = lps.LightRenderModel.outputformaty;
                    cbxblockrendering.Text = lps.LightRenderModel.blockrendering;
                }
            }

            this.DataContext = _Scenariosdata;

            // Runs after the saved format is restored and overrides it: an empty or "mov" output
            // type becomes "tga", and any other analysed output type is used as is.
            if (string.IsNullOrEmpty(_Scenariosdata.TackSetting.outputType) || _Scenariosdata.TackSetting.outputType.ToLower().Equals("mov"))
            {
                cbxoutputformat.Text = "tga";
            }
            else
            {
                cbxoutputformat.Text = _Scenariosdata.TackSetting.outputType;
            }

        }

        //Maya初始化
        private void MayaRequest(List<string> plugInMessage, FileM wm)
        {
            // Loads the analysed Maya settings, then overlays the saved setting if there is one.
            var sda = new ScenariosAnalysisBu();
            _Scenariosdata.FileName = wm.filename;

            btnRjbb.ItemsSource = new ObservableCollection<string>(constValue.pjm.maya.Select(p => p.appVersion).Distinct().ToList());

            sda.SelectDbLog(wm.filename,
                _Scenariosdata, wm.begin);
            var dt = sda.LogSettingSelect(wm);

            // Filtered on the version set by SelectDbLog, before the saved version is applied.
            var mayaPlugins = new ObservableCollection<PluginsNr>(constValue.pjm.maya.Where(p => p.appVersion == _Scenariosdata.TackSetting.VersionCurrent).ToList());

            if (dt.Rows.Count > 0)
            {
                string val = Convert.ToString(dt.Rows[0]["value"]);
                if (!string.IsNullOrEmpty(val))
                {
                    // A local variable, so the lps field is not changed by the Maya path.
                    var lps = cmds.ScriptDeserialize<LogPageSetting>(val);

                    _Scenariosdata.TackSetting.CheckNum = lps.cpu;
                    _Scenariosdata.TackSetting.VersionCurrent = lps.Version;

                    foreach (var ps in mayaPlugins)
                    {
                        PlugInM plmt = new PlugInM();
                        plmt.PlugIn = ps.name + " " + ps.version;

                        var qx = "false";
                        // Saved plugins are not put in the grid here; matching catalogue plugins
                        // are added to TackSetting.PlugIn, and btnRjbb_SelectionChanged ticks grid
                        // rows that match that list.
                        if (lps.PlugIn.FirstOrDefault(item => item == ps.name + " " + ps.version) != null)
                        {
                            qx = "True";
                        }
                        plmt.CurrentPlugIn = qx;
                        if (qx == "True")
                        {
                            _Scenariosdata.TackSetting.PlugIn.Add(plmt);
                        }
                    }

                    foreach (var item in lps.Scene)
                    {
                        foreach (var item1 in _Scenariosdata.TackSetting.Scene)
                        {
                            if (item1.Scene == item)
                            {
                                item1.start = "True";
                                break;
                            }
                        }
                    }

                    // Saved render layer names are matched the same way as scenes: the first layer
                    // with that name is marked.
                    foreach (var item in lps.Layer)
                    {
                        foreach (var item1 in _Scenariosdata.TackSetting.RenderLayers)
                        {
                            if (item1.Layer == item)
                            {
                                item1.start = "True";
                                break;
                            }
                        }
                    }
                    //帧范围
                    FrameM frame = new FrameM();
                    frame.Begin = lps.Frame.Begin;
                    frame.End = lps.Frame.End;
                    _Scenariosdata.TackSetting.Frame = frame;
                    _Scenariosdata.TackSetting.FrameSpace = lps.Frame.FrameSpace;
                    _Scenariosdata.TackSetting.With = lps.With;
                    _Scenariosdata.TackSetting.Hight = lps.Hight;
                }
            }

            // Binding last ensures the controls show the restored scenes, layers, frames and size.
            this.DataContext = _Scenariosdata;
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 修改软件版本，获取对应插件
        /// </summary>
        private void btnRjbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the plugin grid for a version change; rows are ticked from
            // TackSetting.PlugIn for Maya and from the saved lps list for 3dsMax.
            ObservableCollection<PlugInM> plst = new ObservableCollection<PlugInM>();
            // A pre-render file (skip flag "1") filters on the newly added item of the event, and
            // both Maya and 3dsMax plugins of that version go into one list.
            if (_SelectFileM.isskip.Equals("1"))
            {
                plst.Clear();
                var mayaPlugins = new ObservableCollection<PluginsNr>(constValue.pjm.maya.Where(p => p.appVersion ==
                 Convert.ToString(e.AddedItems[0])).ToList());

                foreach (var ps in mayaPlugins)
                {
                    PlugInM plmt = new PlugInM();
                    plmt.PlugIn = ps.name + " " + ps.version;

                    string qx = "false";

                    if (Scenariosdata.TackSetting.PlugIn.FirstOrDefault(item => item.PlugIn == ps.name + " " + ps.version) != null)
                    {
                        qx = "true";
                    }

                    plmt.CurrentPlugIn = qx;

                    plst.Add(plmt);
                }

                var maxPlugins = new ObservableCollection<PluginsNr>(constValue.pjm.dsMax.Where(p =>
                    p.appVersion == Convert.ToString(e.AddedItems[0])).ToList());

                // A saved row with a non-empty value ticks 3dsMax plugins from lps; with no row
                // every plugin is unticked; a row with an empty value adds no 3dsMax plugins.
                if (dtlog.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(Convert.ToString(dtlog.Rows[0]["value"])))
                    {
                        foreach (var ps1 in maxPlugins)
                        {
                            PlugInM plmt = new PlugInM();
                            plmt.PlugIn = ps1.name + " " + ps1.version;

                            string qx = "false";
                            List<string> itch = lps.PlugIn.Where(item => item == plmt.PlugIn).ToList();
                            if (itch != null && itch.Count > 0)
                            {
                                qx = "true";
                            }

                            plmt.CurrentPlugIn = qx;

                            plst.Add(plmt);
                        }
                    }
                }
                else
                {
                    foreach (var ps in maxPlugins)
                    {
                        PlugInM plmt = new PlugInM();
                        plmt.PlugIn = ps.name + " " + ps.version;

                        string qx = "false";

                        plmt.CurrentPlugIn = qx;

                        plst.Add(plmt);
                    }
                }
                dgPlugIn.ItemsSource = plst;
            }

            else
            {

                // Other files filter on TackSetting.VersionCurrent, not on the event's item, so
                // the grid follows the bound version value.
                if (_SelectFileM.type.Equals("0"))
                {
                    var mayaPlugins = new ObservableCollection<PluginsNr>(constValue.pjm.maya.Where(p =>
                     p.appVersion == _Scenariosdata.TackSetting.VersionCurrent).ToList());

                    foreach (var ps in mayaPlugins)
                    {
                        PlugInM plmt = new PlugInM();
                        plmt.PlugIn = ps.name + " " + ps.version;

                        string qx = "false";
                        if (Scenariosdata.TackSetting.PlugIn.FirstOrDefault(item => item.PlugIn == ps.name + " " + ps.version) != null)
                        {
                            qx = "true";
                        }

                        plmt.CurrentPlugIn = qx;

                        plst.Add(plmt);

                    }
                }

                else
                {
                    var maxPlugins = new ObservableCollection<PluginsNr>(constValue.pjm.dsMax.Where(p =>
                        p.appVersion == _Scenariosdata.TackSetting.VersionCurrent).ToList());

                    if (dtlog.Rows.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(dtlog.Rows[0]["value"])))
                        {
                            foreach (var ps in maxPlugins)
                            {
                                PlugInM plmt = new PlugInM();
                                plmt.PlugIn = ps.name + " " + ps.version;

                                string qx = "false";
                                List<string> itch = lps.PlugIn.Where(item => item == plmt.PlugIn).ToList();
                                if (itch != null && itch.Count > 0)
                                {
                                    qx = "true";
                                }

                                plmt.CurrentPlugIn = qx;

                                plst.Add(plmt);
                            }
                        }
                    }
                    else
                    {
                        // unsavedMaxPlugins uses the same filter as maxPlugins. With no saved setting every row
                        // starts unticked and dgPlugIn_LoadingRow may tick them later.
                        var unsavedMaxPlugins = new ObservableCollection<PluginsNr>(constValue.pjm.dsMax.Where(p =>
                        p.appVersion == _Scenariosdata.TackSetting.VersionCurrent).ToList());

                        foreach (var ps in unsavedMaxPlugins)
                        {
                            PlugInM plmt = new PlugInM();
                            plmt.PlugIn = ps.name + " " + ps.version;

                            string qx = "false";

                            plmt.CurrentPlugIn = qx;

                            plst.Add(plmt);
                        }
                    }
                }
                dgPlugIn.ItemsSource = plst;
            }
        }



        /// <summary>
        /// Applies the zone and node tag state to the chosen file or files, stores the node tag,
        /// and closes.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // DisplayMode holds the InitData type, so any value other than 0 takes the list
            // path.
            if (DisplayMode == 0)
            {
                _SelectFileM.zonetag = ComMethods.ZoneTagState;
                _SelectFileM.nodetag = ComMethods.NodeTagState;
                if (_SelectFileM.type.Equals("0"))
                {
                }
                else
                {
                    // Only non-Maya files are checked; a settings text mentioning dontRendImage is
                    // parsed, and a value of "1" stops submission with a message while leaving the
                    // dialog open.
                    if (_SelectFileM.settings.Contains("dontRendImage"))
                    {

                        dynamic o = JsonConvert.DeserializeObject<Object>(_SelectFileM.settings);
                        if (o.dontRendImage == "1")
                        {
                            ShowMessageCurrent("渲染设置里开启了don't render final image（不渲染最终图像）,不能进行任务提交和渲染");
                            return;
                        }

                    }

                }

                // The node tag is written to the saved setting keyed by file name and begin value.
                var setting = new LogPageSetting();
                setting.nodetag = ComMethods.NodeTagState;
                setting.begin = _SelectFileM.begin;
                setting.filename = _SelectFileM.filename;
                setting.Update();
            }
            else
            {
                // In list mode a file that must not render is recorded in ErrFileName and skipped;
                // the rest are still updated.
                foreach (var item in SelectFileMList)
                {
                    item.zonetag = ComMethods.ZoneTagState;
                    item.nodetag = ComMethods.NodeTagState;

                    if (!item.type.Equals("0"))
                    {
                        if (item.settings.Contains("dontRendImage"))
                        {

                            dynamic o = JsonConvert.DeserializeObject<Object>(item.settings);
                            if (o.dontRendImage == "1")
                            {
                                ErrFileName.Add(item.filename);
                                continue;
                            }
                        }
                    }

                    var setting = new LogPageSetting();
                    setting.nodetag = ComMethods.NodeTagState;
                    setting.begin = item.begin;
                    setting.filename = item.filename;
                    setting.Update();
                }

            }
            // The dialog reports success even when every listed file was skipped; callers check
            // ErrFileName.
            DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Checks run in order and the first failure shows a message and returns, leaving the
        /// dialog open; only a full pass saves and closes.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbNum.Text))
            {
                ShowMessageCurrent("节点数量不能为空");
                return;
            }
            else
            {
                // tbNum accepts only digits when typed or pasted, so a value that does not parse
                // as Int16 is beyond its range and counts as over the limit.
                short num;
                // For example, "40000" does not fit Int16 and gets the over-limit message, and "0"
                // passes this test but fails the next one.
                if (!Int16.TryParse(tbNum.Text, out num) || num > constValue.MaxNodesNum)
                {
                    ShowMessageCurrent("节点数量超过限制");
                    return;
                }
                if (num <= 0)
                {
                    ShowMessageCurrent("节点数量必须大于0");
                    return;
                }
            }
            // A version must be chosen because the stored setting and the file type written later
            // come from its text.
            if (string.IsNullOrEmpty(btnRjbb.Text))
            {
                ShowMessageCurrent("请选择软件版本");
                return;
            }

            if (string.IsNullOrEmpty(tbxoutwidth.Text) || string.IsNullOrEmpty(tbxoutheight.Text))
            {
                ShowMessageCurrent("请填写宽度和高度");
                return;
            }


            // 3dsMax rules apply only when the version text contains "3dsMax".
            if (btnRjbb.Text.Contains("3dsMax"))
            {
                // The span is End minus Start, e.g. Start 1 and End 3 give 2, which counts as
                // multi-frame and requires rbnforce_render; 1 to 2 gives 1 and does not.
                var frameFrom = Convert.ToInt32(this.EndFrame) - Convert.ToInt32(this.StartFrame);
                if (frameFrom > 1)
                {
                    if (rbnforce_render.IsChecked == false)
                    {
                        ShowMessageCurrent("多帧文件只支持硬渲");
                        return;
                    }
                }

                // Force render allows only the first block-rendering option.
                if (rbnforce_render.IsChecked == true)
                {
                    if (cbxblockrendering.SelectedIndex != 0)
                    {
                        ShowMessageCurrent("硬渲只支持1x1分块渲染");
                        return;
                    }
                }

                if (_SelectFileM.isskip.Equals("1"))
                {
                    // Pre-render frames are collected from the three boxes in order, skipping
                    // empty ones; " 10" and "20" with the third box empty give StrPr "10,20," and
                    // frameNum 2.
                    StrPr = string.Empty;
                    var frameNum = 0;
                    if (!string.IsNullOrEmpty(textBox1.Text))
                    {
                        StrPr = StrPr + textBox1.Text.Trim() + ",";
                        frameNum++;
                    }
                    if (!string.IsNullOrEmpty(textBox2.Text))
                    {
                        StrPr = StrPr + textBox2.Text.Trim() + ",";
                        frameNum++;
                    }
                    if (!string.IsNullOrEmpty(textBox3.Text))
                    {
                        StrPr = StrPr + textBox3.Text.Trim() + ",";
                        frameNum++;
                    }
                    // Two or more pre-render frames require the first block option and force
                    // render.
                    if (frameNum > 1)
                    {
                        if (cbxblockrendering.SelectedIndex != 0)
                        {
                            ShowMessageCurrent("多帧文件只支持1x1分块渲染");
                            return;
                        }
                    }

                    // In the pre-render view at least one frame is required when the first box is
                    // visible.
                    if (frameNum == 0 && this.textBox1.Visibility == Visibility.Visible && this.PreRender == 1)
                    {
                        ShowMessageCurrent("请填写预渲染帧");
                        return;
                    }
                    if (frameNum > 1)
                    {
                        if (rbnforce_render.IsChecked == false)
                        {
                            ShowMessageCurrent("多帧文件只支持硬渲");
                            return;
                        }
                    }

                }
                else
                {
                    // For normal tasks the multi-frame test uses the frame span; in the pre-render
                    // view it counts the second and third boxes being filled.
                    if (PreRender == 0)
                    {
                        if (frameFrom > 1)
                        {
                            if (cbxblockrendering.SelectedIndex != 0)
                            {
                                ShowMessageCurrent("多帧文件只支持1x1分块渲染");
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(textBox3.Text) && !string.IsNullOrEmpty(textBox2.Text) && cbxblockrendering.SelectedIndex != 0)
                        {
                            ShowMessageCurrent("多帧文件只支持1x1分块渲染");
                            return;
                        }
                    }

                    // Local photons are refused when the analysis flags photon files as missing.
                    if (rbnlocal_photons.IsChecked == true && _Scenariosdata.TackSetting.VR_MissVRfile.Equals("1"))
                    {
                        ShowMessageCurrent("素材中确实光子文件，不允许“使用本地光子”");
                        return;
                    }
                }





            }

            List<string> selectedPluginTypes = new List<string>();

            int tickedCount = 0;

            // The grid must hold an ObservableCollection of PlugInM, as every builder in this
            // class sets.
            ObservableCollection<PlugInM> qxlst = (ObservableCollection<PlugInM>)dgPlugIn.ItemsSource;

            foreach (var item in qxlst)
            {
                if (item.CurrentPlugIn.ToUpper().Equals("TRUE"))
                {
                    // Ticked rows are matched without regard to case, since builders use both
                    // "true" and "True"; the type is the text before the first space, e.g. "vray
                    // 3.6" gives "vray".
                    selectedPluginTypes.Add(item.PlugIn.Split(' ')[0]);
                    tickedCount++;
                }

            }

            // Two ticked versions of one type, e.g. "vray 3.6" and "vray 4.1", share type "vray"
            // and are rejected.
            if (selectedPluginTypes.GroupBy(p => p).Where(g => g.Count() > 1).Count() > 0)
            {
                ShowMessageCurrent("同类型插件只能选择一个版本");
                return;
            }

            lrm.outputformaty = cbxoutputformat.Text;

            // The checked radio button's Tag becomes the render type; children that are not radio
            // buttons are ignored.
            foreach (var item in wpPhotonRendering.Children)
            {
                RadioButton rbn = item as RadioButton;
                if (rbn != null)
                {
                    if (rbn.IsChecked == true)
                    {
                        lrm.rendertype = rbn.Tag?.ToString();
                    }
                }
            }

            lrm.blockrendering = cbxblockrendering.Text;

            // When photon rendering is on and the photon dialog has not set a size, the photon
            // size defaults to the output size; both boxes were checked as non-empty above.
            if (PhotonRendering.IsChecked == true && lrm.photonsheight == 0 && lrm.photonswidth == 0)
            {
                lrm.photonsheight = Convert.ToInt32(tbxoutheight.Text);
                lrm.photonswidth = Convert.ToInt32(tbxoutwidth.Text);
            }


            //预渲染多帧文件保存
            if (_SelectFileM.isskip.Equals("1"))
            {
                // Pre-render files save a new setting and close here, without the plugin check
                // used for normal files.
                LogPageSetting pageSetting = new LogPageSetting();

                // Trims the final comma, e.g. "10,20," becomes "10,20"; a null StrPr stays null.
                pageSetting.PrerenderingFrame = this.StrPr?.TrimEnd(',');


                pageSetting.begin = _SelectFileM.begin;
                pageSetting.filename = _SelectFileM.filename;
                pageSetting.nodetag = _SelectFileM.nodetag;
                pageSetting.Version = btnRjbb.Text;


                // A version text containing "maya" stores file type "0"; anything else stores "1".
                if (btnRjbb.Text.Contains("maya"))
                {
                    pageSetting.UpdateFileType("0");
                }
                else
                    pageSetting.UpdateFileType("1");

                pageSetting.cpu = tbNum.Text;

                foreach (PlugInM st1 in qxlst)
                {
                    if (st1.CurrentPlugIn.ToUpper().Equals("TRUE"))
                    {
                        pageSetting.PlugIn.Add(st1.PlugIn);
                    }
                }

                pageSetting.With = tbxoutwidth.Text;
                pageSetting.Hight = tbxoutheight.Text;

                // The frame range comes straight from the three range boxes, which are empty
                // unless the user typed into them.
                LogPageFrame frame = new LogPageFrame();
                frame.FrameSpace = tbxinterval.Text;
                frame.Begin = tbxBeginFrameRange.Text;
                frame.End = tbxEndFrameRange.Text;

                pageSetting.Frame = frame;
                pageSetting.LightRenderModel = this.lrm;


                pageSetting.Insert();

                this.DialogResult = true;
                this.Close();
                return;
            }



            // Maya and 3dsMax files must pass their plugin check before their settings are
            // updated; other types save nothing but still close.
            if (_SelectFileM.type.Equals("0"))
            {
                //检查插件是否选中
                bool pluginsOk = Ckanalysis(_SelectFileM.filename, _SelectFileM.begin, tickedCount);
                if (!pluginsOk)
                {
                    ShowMessageCurrent("请选择插件再进行渲染！");
                    return;
                }

                sabu.LogSettingUpdate(_SelectFileM, this.Scenariosdata, qxlst);
            }

            else if (_SelectFileM.type.Equals("1"))
            {
                bool pluginsOk = Ckmax(_SelectFileM.filename, _SelectFileM.begin, tickedCount);
                if (!pluginsOk)
                {
                    ShowMessageCurrent("请选择插件再进行渲染！");
                    return;
                }
                sabu.LogDmaxSettingUpdate(_SelectFileM, this.Scenariosdata, qxlst, lrm);
            }

            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// The popup is queued with BeginInvoke, so the caller returns before it appears; it
        /// auto-closes after constValue.timerClose.
        /// </summary>
        private void ShowMessageCurrent(string mess)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
                 {
                     var win = Window.GetWindow(this);
                     Point headerOrigin = gdHeader.TransformToAncestor(win).Transform(new Point(0, 0));
                     MessageM msm = new MessageM();
                     msm.messagLbl = mess;
                     msm.timerCount = constValue.timerClose;
                     msm.autoClose = true;


                     var p = this.PointToScreen(new Point(0, 0));
                     MessageBoxWin mbw = new MessageBoxWin(msm);
                     // Centres the popup horizontally on the header and places it just below,
                     // converting the header's position to window and then screen coordinates.
                     mbw.Left = win.Left + headerOrigin.X + (gdHeader.ActualWidth - mbw.Width) / 2;
                     mbw.Top = win.Top + headerOrigin.Y + gdHeader.ActualHeight;

                     mbw.ShowDialog();
                 }));
        }

        /// <summary>
        /// Shows a modal warning that does not close by itself and returns the user's answer;
        /// Invoke runs it synchronously, so the result is set before return.
        /// </summary>
        private Boolean ShowWarningCurrent(string mess)
        {
            bool result = false;
            this.Dispatcher.Invoke(
               new System.Action(delegate
               {

                   var win = Window.GetWindow(this);
                   Point headerOrigin = gdHeader.TransformToAncestor(win).Transform(new Point(0, 0));
                   MessageM msm = new MessageM();
                   msm.messagLbl = mess;
                   msm.timerCount = constValue.timerClose;
                   msm.autoClose = false;

                   var p = this.PointToScreen(new Point(0, 0));
                   WarningWin mbw = new WarningWin(msm);
                   // Unlike the message popup, the warning is centred both ways on the header.
                   mbw.Left = win.Left + headerOrigin.X + (gdHeader.ActualWidth - mbw.Width) / 2;
                   mbw.Top = win.Top + headerOrigin.Y + (gdHeader.ActualHeight - mbw.Height) / 2;

                   mbw.ShowDialog();

                   result = mbw.resultValue;
               }));
            return result;
        }
        /// <summary>
        /// True when the file has no analysis row, when its plugins are all in the built-in list
        /// below, or when at least one grid plugin is ticked; false only when it uses other plugins
        /// and none is ticked.
        /// </summary>
        private Boolean Ckanalysis(string name, string begin, int ischeckcount)
        {
            string[] pluginarr = new string[] { "AbcImport", "physx", "gpuCache", "MayaMuscle", "Turtle", "Mayatomr", "bullet", "stereoCamera", "bifrostvisplugin", "xgenToolkit", "mayaHIK1.0_HIK" };
            ComMethods cm = new ComMethods();
            ApplicationM application = new ApplicationM();
            DataTable dbresult = new DataTable();
            dbresult = application.Select(name, begin);
            if (dbresult.Rows.Count > 0)
            {
                // The Maya plugin list is read from the "applications" column.
                string strplugin = Convert.ToString(dbresult.Rows[0]["applications"]);
                var settingsData = cm.Deserialize<SettingsDMaxM>(strplugin);
                var logPageSettingBu = new LogPageSetting();
                logPageSettingBu.filename = name;
                logPageSettingBu.begin = begin;

                var logModel = logPageSettingBu.Select();

                if (ckAllInternalplugins(pluginarr, settingsData.plugins, 0))
                    return true;
                else if (ischeckcount > 0)
                {
                    return true;
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查内置插件
        /// </summary>
        /// <param name="pluginarr"></param>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public bool ckAllInternalplugins(string[] pluginarr, List<Hashtable> plugins, int contrasttype)
        {
            // An empty plugin list passes. With contrasttype 0, any key outside pluginarr fails;
            // otherwise any key inside it fails. Keys "Turtle" and "vrayformaya" with type 0 fail
            // on "vrayformaya".
            if (plugins.Count == 0)
            {
                return true;
            }
            else
            {
                foreach (var ht in plugins)
                {
                    foreach (var key in ht.Keys)
                    {
                        if (contrasttype == 0)
                        {
                            if (!pluginarr.Contains(key))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (pluginarr.Contains(key))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// True when there is no analysis row, when the analysed settings list no plugins, or when
        /// at least one grid plugin is ticked; false when plugins exist and none is ticked.
        /// </summary>
        private Boolean Ckmax(string name, string begin, int ischeckcount)
        {
            ComMethods cm = new ComMethods();
            ApplicationM application = new ApplicationM();
            DataTable dbresult = new DataTable();
            dbresult = application.Select(name, begin);
            if (dbresult.Rows.Count > 0)
            {
                // For 3dsMax the plugin list is read from the "settings" column rather than
                // "applications".
                string strplugin = Convert.ToString(dbresult.Rows[0]["settings"]);
                var settingsData = cm.Deserialize<SettingsDMaxM>(strplugin);
                var logPageSettingBu = new LogPageSetting();
                logPageSettingBu.filename = name;
                logPageSettingBu.begin = begin;

                var logModel = logPageSettingBu.Select();
                if (settingsData.plugins.Count == 0)
                {
                    return true;
                }
                else if (ischeckcount == 0 && settingsData.plugins.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Returns false when the frame is missing, its Begin is empty, or End, FrameSpace, Hight
        /// or With is empty or "0"; otherwise true.
        /// </summary>
        private Boolean checkNull()
        {
            if (_Scenariosdata.TackSetting.Frame == null)
                return false;

            if (_SelectFileM.type.Equals("0"))
            {
                if (string.IsNullOrEmpty(_Scenariosdata.TackSetting.Frame.Begin))
                    return false;
            }
            else
            {
                if (string.IsNullOrEmpty(_Scenariosdata.TackSetting.Frame.Begin))
                    return false;
            }

            if (string.IsNullOrEmpty(_Scenariosdata.TackSetting.Frame.End) ||
                _Scenariosdata.TackSetting.Frame.End.Equals("0"))
                return false;

            if (string.IsNullOrEmpty(_Scenariosdata.TackSetting.FrameSpace) ||
                _Scenariosdata.TackSetting.FrameSpace.Equals("0"))
                return false;

            if (string.IsNullOrEmpty(_Scenariosdata.TackSetting.Hight) ||
                _Scenariosdata.TackSetting.Hight.Equals("0"))
                return false;

            if (string.IsNullOrEmpty(_Scenariosdata.TackSetting.With) ||
                _Scenariosdata.TackSetting.With.Equals("0"))
                return false;

            return true;
        }

        /// <summary>
        /// DragMove may be called only while the left button is down, hence the check.
        /// </summary>
        private void gdHeader_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void TextBox_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
        }

        private void dgCheckRetroaction_MouseDown_1(object sender, MouseButtonEventArgs e)
        {

        }

        private void dgCheckRetroaction_RowDetailsVisibilityChanged_1(object sender, DataGridRowDetailsEventArgs e)
        {
        }

        /// <summary>
        /// A paste goes through only when it holds text made of digits; "12a" or non-text data is
        /// cancelled.
        /// </summary>
        private void textBox1_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                String text = (String)e.DataObject.GetData(typeof(System.String));
                if (!isNumeric(text)) e.CancelCommand();
            }
            else e.CancelCommand();
        }

        /// <summary>
        /// Space is blocked at the key level, while PreviewTextInput checks the typed text.
        /// </summary>
        private void textBox1_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            { e.Handled = true; }
        }

        /// <summary>
        /// Marking the input handled discards any typed text that is not all digits.
        /// </summary>
        private void textBox1_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (!isNumeric(e.Text))
            { e.Handled = true; return; }
            e.Handled = false;
        }

        /// <summary>
        /// True only for a non-empty string in which every character passes Char.IsDigit, which
        /// accepts any Unicode decimal digit, not only 0 to 9.
        /// </summary>
        public static Boolean isNumeric(string _string)
        {
            if (string.IsNullOrEmpty(_string))
            {
                return false;
            }
            foreach (char C in _string)
            {
                if (!Char.IsDigit(C))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each left click toggles bdLine and dpLine together, so they are always both shown or
        /// both hidden.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (bdLine.Visibility != Visibility.Collapsed)
                {
                    bdLine.Visibility = Visibility.Collapsed;
                    dpLine.Visibility = Visibility.Collapsed;

                }
                else
                {
                    bdLine.Visibility = Visibility.Visible;
                    dpLine.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Calls DragMove without checking the button state.
        /// </summary>
        private void gdHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Same filter as textBox1_Pasting, using isNumericCheck.
        /// </summary>
        private void tbx_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                String text = (String)e.DataObject.GetData(typeof(System.String));
                if (!isNumericCheck(text)) e.CancelCommand();
            }
            else e.CancelCommand();
        }

        private void tbx_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            { e.Handled = true; }
        }

        private void tbx_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (!isNumericCheck(e.Text))
            { e.Handled = true; return; }
            e.Handled = false;
        }

        /// <summary>
        /// Same test as isNumeric: non-empty and all Unicode decimal digits.
        /// </summary>
        public static Boolean isNumericCheck(string _string)
        {
            if (string.IsNullOrEmpty(_string))
            {
                return false;
            }
            foreach (char C in _string)
            {
                if (!Char.IsDigit(C))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Reads IsChecked instead of assuming checked, so the static flag matches the box even
        /// when this handler also handles unchecking.
        /// </summary>
        private void ckisdeleteframe_Checked(object sender, RoutedEventArgs e)
        {
            if (ckisdeleteframe.IsChecked == true)
            {
                ComMethods.fromisck = true;
            }
            else
            {
                ComMethods.fromisck = false;
            }
        }

        /// <summary>
        /// Rebuilds the output-format list for the clicked render mode and keeps the previous
        /// choice if the new list has it.
        /// </summary>
        private void PhotonRendering_Click(object sender, RoutedEventArgs e)
        {
            // Read before the list is cleared; SelectionBoxItem is the shown item, so its text is
            // the previous format.
            var selectedFormat = cbxoutputformat.SelectionBoxItem?.ToString();
            RadioButton rbn = sender as RadioButton;
            cbxoutputformat.Items.Clear();

            string[] formats;


            // Photon modes offer five formats; every other mode offers sixteen, beginning with
            // "default".
            if (rbn.Tag.Equals("local_photons") || rbn.Tag.Equals("render_photons"))
            {
                formats = new string[] { "tga", "tif", "jpg", "png", "exr" };
            }
            else
            {
                formats = new string[] {
                    "default","tga", "tif", "jpg", "png", "rla", "rpf", "exr", "avi", "bmp", "cin",
                         "Eps","rgb", "dds", "vrimg", "hdr"};
            }
            // selectid stays 0 when the old format is missing, e.g. "rla" chosen before switching
            // to photons reselects "tga", while "exr" is found at index 4.
            int i = 0, selectid = 0;
            foreach (var type in formats)
            {
                ComboBoxItem cbxItem = new ComboBoxItem();
                cbxItem.Content = type;
                if (type.Equals(selectedFormat))
                {
                    selectid = i;
                }
                this.cbxoutputformat.Items.Add(cbxItem);
                i++;
            }

            if (rbn.Tag.Equals("render_photons"))
            {
                RenderingSetting.Visibility = Visibility.Visible;
            }
            else
            {
                RenderingSetting.Visibility = Visibility.Collapsed;
            }

            // With no previous choice nothing is selected, so the combo stays empty.
            if (!string.IsNullOrEmpty(selectedFormat))
            {
                this.cbxoutputformat.SelectedIndex = selectid;
            }
        }

        /// <summary>
        /// Opens the photon size dialog, seeded from the saved setting or the output size, and
        /// copies the result into lrm.
        /// </summary>
        private void RenderingSetting_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbxoutheight.Text) || string.IsNullOrEmpty(tbxoutwidth.Text))
            {
                ShowMessageCurrent("输出宽度和高度不能为空");
                return;
            }

            PhotonsConfig pc = new PhotonsConfig();
            // A saved non-zero photon size wins; otherwise the current output size text is used.
            if (lps.LightRenderModel != null && lps.LightRenderModel.photonsheight != 0)
            {
                pc.photonsheight = lps.LightRenderModel.photonsheight.ToString();
            }
            else
            {
                pc.photonsheight = tbxoutheight.Text;
            }

            if (lps.LightRenderModel != null && lps.LightRenderModel.photonswidth != 0)
            {
                pc.photonswidth = lps.LightRenderModel.photonswidth.ToString();
            }
            else
            {
                pc.photonswidth = tbxoutwidth.Text;
            }

            pc.outheight = tbxoutheight.Text;
            pc.outwidth = tbxoutwidth.Text;
            pc.Assignmenttextbox();
            // Modal, so the values below are read only after the dialog closes.
            pc.ShowDialog();

            // Setting non-zero sizes here stops btnSave_Click from replacing them with the output
            // size.
            lrm.photonswidth = Convert.ToInt32(pc.photonswidth);
            lrm.photonsheight = Convert.ToInt32(pc.photonsheight);

        }

        private void cbxoutputformat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void cbxblockrendering_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Ticks each 3dsMax row as it loads when its plugin text is in TackSetting.PlugIn; it does
        /// nothing for pre-render files or when no version is set.
        /// </summary>
        private void dgPlugIn_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (this.Scenariosdata.TackSetting.VersionCurrent == null)
            {
                return;
            }
            // Only versions whose text contains "3ds" in any case are handled, and a row is only
            // ever set to ticked here, never cleared.
            if (this.Scenariosdata.TackSetting.VersionCurrent.ToLower().Contains("3ds") && !_SelectFileM.isskip.Equals("1"))
            {
                PlugInM item = e.Row.Item as PlugInM;
                foreach (PlugInM plmt in this.Scenariosdata.TackSetting.PlugIn)
                {
                    if (item.PlugIn == plmt.PlugIn)
                    {
                        item.CurrentPlugIn = "true";
                    }
                }
            }



        }
    }
}

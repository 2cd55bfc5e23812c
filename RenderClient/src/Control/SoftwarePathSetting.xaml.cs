/*
 * Edits the list of software entries in constValue.globalSetting.SoftwareSetting, which the view
 * binds to. Rows can be added blank, removed, filled in from a chosen executable, or added by
 * ComMethods.RegistryKeyReadMaya. Buttons and check boxes inside a row carry that row's
 * SoftwareSetting in CommandParameter, so each handler acts on that object directly. After most
 * changes, the DataContext is set again to the same global object.
 */
#region using



using RenderClient.Module;


using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.Windows.Forms;
using System.IO;
using UserControl = System.Windows.Controls.UserControl;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;

#endregion

namespace RenderClient.Control
{
    public partial class SoftwarePathSetting : UserControl
    {
        #region MyRegion

        public PluginsM PluginsM = new PluginsM();

        #endregion

        #region MyRegion

        public SoftwarePathSetting()
        {
            this.InitializeComponent();
            this.DataContext = constValue.globalSetting;
        }

        #endregion

        #region MyRegion

        private void rbMaya_Checked(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region MyRegion

        private void rb3dsmax_Checked(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region MyRegion

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region MyRegion

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            SoftwareSetting ss = new SoftwareSetting();
            // The new entry keeps its default values. Its path and app are filled in later through
            // btnPathSelect_Click.
            constValue.globalSetting.SoftwareSetting.Add(ss);
            this.DataContext = constValue.globalSetting;
        }

        #endregion

        #region MyRegion

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        #endregion

        #region MyRegion

        private void btnPathSelect_Click(object sender, RoutedEventArgs e)
        {
            // The button sits inside a grid row, and its CommandParameter is that row's
            // SoftwareSetting, so the chosen path is written to that entry.
            SoftwareSetting ss = (SoftwareSetting)((Button)sender).CommandParameter;
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "exe文件|*.exe";
            ofd.FilterIndex = 2;
            ofd.RestoreDirectory = true;
            ScenariosAnalysisBu saa = new ScenariosAnalysisBu();
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string file = ofd.FileName;
                string fileName = System.IO.Path.GetFileName(file);
                string extension = System.IO.Path.GetExtension(file);
                string shortfile = System.IO.Path.GetFileNameWithoutExtension(file);
                // Only the folder of the picked file is kept, and constValue.SoftWare is appended
                // to it. For example, picking C:\Apps\Tool2018\bin\x.exe gives
                // C:\Apps\Tool2018\bin\ followed by constValue.SoftWare, whatever exe was actually
                // picked.
                file = file.Substring(0, file.Length - fileName.Length) + constValue.SoftWare;
                // If that file is not in the chosen folder, a warning is shown and the entry is
                // left untouched.
                if (!File.Exists(file))
                {
                    MessageBox.Show("请选择mayabatch.exe！");
                    return;
                }
                ss.path = file;
                if (file.Split('\\').Length > 3)
                {
                    string versionSegment = file.Split('\\')[file.Split('\\').Length - 3];
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"[0-9]+");
                    string version = "";
                    foreach (System.Text.RegularExpressions.Match match in reg.Matches(versionSegment))
                    {
                        version = match.Value;
                        break;
                    }
                    // Only the first digit run counts. A segment with no digits leaves ss.app as
                    // it was.
                    if (!string.IsNullOrEmpty(version))
                    {
                        ss.app = version;
                    }
                }
                this.DataContext = constValue.globalSetting;
                return;
            }
        }

        #endregion

        #region MyRegion

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            SoftwareSetting ss = (SoftwareSetting)((Button)sender).CommandParameter;
            // Removes the exact object carried by the clicked row's button.
            constValue.globalSetting.SoftwareSetting.Remove(ss);
            this.DataContext = constValue.globalSetting;
        }

        #endregion

        #region MyRegion

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            // This makes auto exclusive across entries. Clicking one row's check box clears auto
            // on every other entry, and the clicked entry keeps whatever value its binding set.
            SoftwareSetting ss = (SoftwareSetting)((System.Windows.Controls.CheckBox)sender).CommandParameter;
            foreach (SoftwareSetting item in constValue.globalSetting.SoftwareSetting)
            {
                if (item != ss)
                {
                    item.auto = false;
                }
            }
        }

        #endregion

        #region MyRegion

        private void btnAutoAdd_Click(object sender, RoutedEventArgs e)
        {
            int s = ((Collection<SoftwareSetting>)dataGridTop.ItemsSource).Count;

            // The lookup itself is in ComMethods.RegistryKeyReadMaya. The DataContext is set again
            // afterwards, as in the other handlers.
            ComMethods.RegistryKeyReadMaya();
            this.DataContext = constValue.globalSetting;
        }

        #endregion
    }
}

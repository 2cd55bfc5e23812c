/*
 * Edits plugin JSON text and chooses whether plugins come from the local machine or the server.
 * The constructor picks a radio button from constValue.Plug_select. rb_server_Checked shows the
 * content controls and fills the text box through GetContent, while rb_local_Checked hides them.
 * btnLoad reads a JSON file into the box and remembers its path, and btnSave later writes the box
 * back to that path or to a default file. After writing, btnSave serializes
 * constValue.globalSetting and passes it to syssetting.Insert under constValue.userKey.
 * SaveSetting does the same settings work for an outside caller and reports through a ref string.
 */
using Newtonsoft.Json;
using RenderClient.Module;
using RenderClient.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RenderClient.Control
{
    public partial class PluginSetting : UserControl
    {
        /// <summary>
        /// Stays empty until btnLoad reads a file or btnSave fills in the default path; every later
        /// save overwrites this file.
        /// </summary>
        private string _plugin_path = string.Empty;
        /// <summary>
        /// This one instance serves every Insert, GetPluginContent and UpdatePluginContent call
        /// made in this control.
        /// </summary>
        private SysSetting syssetting = new SysSetting();
        public PluginSetting()
        {
            InitializeComponent();

            // A null, empty or "0" value selects local; any other value selects server, for
            // example "maya", which rb_server_Checked stores.
            if (string.IsNullOrEmpty(constValue.Plug_select) || constValue.Plug_select == "0")
            {
                rb_local.IsChecked = true;
                rb_server.IsChecked = false;
            }
            else
            {
                rb_server.IsChecked = true;
                rb_local.IsChecked = false;
            }
        }

        private void rbMaya_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty text box makes the whole save do nothing, and no message is shown.
            if (!string.IsNullOrEmpty(txtPlugin.Text))
            {
                // With no loaded file, the path becomes the application base directory joined with
                // constValue.jsonFileName.
                if (string.IsNullOrEmpty(_plugin_path))
                {
                    string path = AppDomain.CurrentDomain.BaseDirectory;
                    path = System.IO.Path.Combine(path, constValue.jsonFileName);
                    _plugin_path = path;
                }

                try
                {
                    // FileMode.Create truncates an existing file, so the box text replaces its
                    // whole content.
                    using (System.IO.FileStream aFile = new System.IO.FileStream(_plugin_path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(aFile))
                        {
                            sw.Write(txtPlugin.Text);
                        }
                    }

                    // saved only becomes false from UpdatePluginContent in the server branch, and
                    // it alone picks the success or failure message.
                    bool saved = true;
                    ComMethods comMethods = new ComMethods();
                    string settingsJson = string.Empty;
                    // settingsJson stays empty unless rbMaya is checked, and Insert below is called
                    // either way.
                    if (rbMaya.IsChecked == true)
                    {
                        // On server, the text is uploaded as the content for the trimmed
                        // constValue.maya name, and that name is recorded as pluginSelect. On
                        // local, pluginSelect becomes "0" and nothing is uploaded.
                        if (rb_server.IsChecked == true)
                        {
                            //插件内容保存到服务器
                            saved = constValue.globalSetting.UpdatePluginContent(constValue.maya.Trim(), txtPlugin.Text);
                            //plugin 选择类型2017.11.15

                            constValue.globalSetting.UserSetting.pluginSelect = constValue.maya.Trim();
                            settingsJson = comMethods.ScriptSerialize<SysSetting>(constValue.globalSetting);
                        }
                        else
                        {
                            constValue.globalSetting.UserSetting.pluginSelect = "0";
                            settingsJson = comMethods.ScriptSerialize<SysSetting>(constValue.globalSetting);
                        }
                    }
                    // The settings are stored even when the upload failed. The message below then
                    // reports failure, although the local file and the settings were written.
                    syssetting.Insert(constValue.userKey, settingsJson);
                    if (saved)
                    {
                        Window win = Window.GetWindow(this);
                        // This is plugForm's top-left corner in window coordinates, and it is used
                        // to place the message window over the form.
                        Point point = plugForm.TransformToAncestor(win).Transform(new Point(0, 0));

                        MessageM messagem = new MessageM();
                        messagem.messagLbl = "保存数据成功!";
                        messagem.timerCount = constValue.timerClose;
                        messagem.autoClose = true;
                        Point pointClient = PointToScreen(new Point(0, 0));
                        MessageBoxWin win1 = new MessageBoxWin(messagem);
                        win1.Top = win.Top + point.Y;
                        // Centres the message over plugForm. For example, with win.Left 100,
                        // point.X 20, a plugForm width of 400 and a message width of 300, Left is
                        // 100 + 20 + 50 = 170.
                        win1.Left = win.Left + point.X + (plugForm.ActualWidth - win1.Width) / 2;
                        // ShowDialog blocks until the message window closes, which it does by
                        // itself after constValue.timerClose because autoClose is set.
                        win1.ShowDialog();
                    }
                    else {
                        // The failure message is placed the same way as the success one.
                        Window win = Window.GetWindow(this);
                        Point point = plugForm.TransformToAncestor(win).Transform(new Point(0, 0));

                        MessageM messagem = new MessageM();
                        messagem.messagLbl = "保存数据失败!";
                        messagem.timerCount = constValue.timerClose;
                        messagem.autoClose = true;
                        Point pointClient = PointToScreen(new Point(0, 0));
                        MessageBoxWin win1 = new MessageBoxWin(messagem);
                        win1.Top = win.Top + point.Y;
                        win1.Left = win.Left + point.X + (plugForm.ActualWidth - win1.Width) / 2;
                        win1.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures from the file write, the serialization, Insert or the
                    // upload, and shows the failure text with the exception message.
                    MessageBox.Show("保存数据失败!" + ex.Message);
                }
            }
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            string filecontent = string.Empty;
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                // The dialog lists only .json files, but their content is put into the box
                // unchecked.
                openFileDialog.Filter = "json文件|*.json";
                openFileDialog.RestoreDirectory = true;
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    using (System.IO.FileStream aFile = new System.IO.FileStream(openFileDialog.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(aFile))
                        {
                            filecontent = sr.ReadToEnd();
                        }
                    }
                    txtPlugin.Text = filecontent;
                    // Remembering the path, once the file was read, makes the next save write back
                    // to this file.
                    _plugin_path = openFileDialog.FileName;

                    // Called with a null event argument only to turn the text black; the handler
                    // reads neither argument.
                    txtPlugin_PreviewMouseLeftButtonDown(this, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Exports the box text to a file the user picks. With an empty box nothing is written, and
        /// an existing target file is left untouched.
        /// </summary>
        private void btnOut_Click(object sender, RoutedEventArgs e)
        {
            string outfilepath = string.Empty;
            string outContent = string.Empty;
            try
            {
                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Filter = "json文件(*.json)|*.json";
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    outfilepath = dlg.FileName;

                    if (!string.IsNullOrEmpty(txtPlugin.Text))
                    {

                        // An existing file at the chosen path is deleted before the new content is
                        // written.
                        if (System.IO.File.Exists(outfilepath))
                        {
                            System.IO.File.Delete(outfilepath);
                        }

                        using (System.IO.FileStream aFile = new System.IO.FileStream(outfilepath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(aFile))
                            {
                                sw.Write(txtPlugin.Text);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns the server content for the trimmed plugin type and, as a side effect, sets the
        /// text colour.
        /// </summary>
        private string GetContent(string pluginType)
        {
            string content = string.Empty;

            string updatedAt = string.Empty;
            try
            {
                //插件内容获取
                content = syssetting.GetPluginContent(pluginType.Trim(), ref updatedAt);
                
                // GetPluginContent fills updatedAt through ref. The text is black when updatedAt
                // is non-empty and LightGray otherwise, until the user clicks the box.
                if (!string.IsNullOrEmpty(updatedAt))
                {
                  System.Windows.Media.Color color = (System.Windows.Media.Color)ColorConverter.ConvertFromString("black");
                    txtPlugin.Foreground = new SolidColorBrush(color);
                }
                else
                {
                    System.Windows.Media.Color color = (System.Windows.Media.Color)ColorConverter.ConvertFromString("LightGray");
                    txtPlugin.Foreground = new SolidColorBrush(color);
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack, so the exception reaches rb_server_Checked,
                // which does not catch it.
                throw;
            }
            return content;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
        
             // GetWindow finds the window that hosts this control, so closing it closes the whole
             // settings window.
             Window win = Window.GetWindow(this);
            win.Close();
        }

        /// <summary>
        /// Hides the content controls but leaves txtPlugin's text in place, so a later save in
        /// local mode still writes it to the file.
        /// </summary>
        private void rb_local_Checked(object sender, RoutedEventArgs e)
        {
            tb_content.Visibility = System.Windows.Visibility.Hidden;
            btnLoad.Visibility = System.Windows.Visibility.Hidden;
            btnOut.Visibility = System.Windows.Visibility.Hidden;
            tb_info.Visibility = System.Windows.Visibility.Hidden;

            constValue.Plug_select = "0";
        }

        /// <summary>
        /// Every time server is checked, the box is reloaded from the server, which discards
        /// unsaved edits.
        /// </summary>
        private void rb_server_Checked(object sender, RoutedEventArgs e)
        {
            tb_content.Visibility = System.Windows.Visibility.Visible;
            btnLoad.Visibility = System.Windows.Visibility.Visible;
            btnOut.Visibility = System.Windows.Visibility.Visible;
            tb_info.Visibility = System.Windows.Visibility.Visible;

            constValue.Plug_select = "maya";
            //内容获取
            txtPlugin.Text = GetContent(constValue.Plug_select);
        }

        /// <summary>
        /// Reports through message: "success", or "error: " plus the exception message or the failed
        /// content upload. It is still "success" when rbMaya is unchecked and nothing was saved.
        /// </summary>
        public void SaveSetting(ref string message)
        {
            ComMethods comMethods = new ComMethods();
            try
            {
                // With rbMaya unchecked, neither branch runs, and message still becomes "success".
                if (rbMaya.IsChecked == true)
                {
                    if (rb_local.IsChecked == true)
                    {
                        //替换plugs content
                        constValue.Plug_select = "0";
                        // Local mode clears the in-memory plugin content and records "0" as the
                        // selection.
                        constValue.Plug_content = string.Empty;
                        constValue.globalSetting.UserSetting.pluginSelect = "0";
                        string settingsJson = comMethods.ScriptSerialize<SysSetting>(constValue.globalSetting);
                        syssetting.Insert(constValue.userKey, settingsJson);
                    }

                    if (rb_server.IsChecked == true)
                    {
                        constValue.Plug_select = "maya";
                        constValue.Plug_content = txtPlugin.Text;
                        //更新本地插件为服务器插件2017.11.15
                        constValue.globalSetting.UserSetting.pluginSelect = constValue.maya.Trim();
                        string settingsJson = comMethods.ScriptSerialize<SysSetting>(constValue.globalSetting);
                        // Settings are inserted before the upload, so the server selection is kept
                        // even when UpdatePluginContent returns false.
                        syssetting.Insert(constValue.userKey, settingsJson);

                        if (!syssetting.UpdatePluginContent(constValue.maya.Trim(), txtPlugin.Text))
                        {
                            message = "error: 插件内容保存失败";
                            return;
                        }
                    } 
                }
                message =  "success";
            }
            catch (Exception ex)
            {
                message = "error: " + ex.Message;
            }
        }

        /// <summary>
        /// Any click in the box turns the text black, which ends the LightGray look GetContent sets
        /// when there is no update time.
        /// </summary>
        private void txtPlugin_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Media.Color color = (System.Windows.Media.Color)ColorConverter.ConvertFromString("black");
            txtPlugin.Foreground = new SolidColorBrush(color);
        }

    }
}

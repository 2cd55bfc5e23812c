/*
 * Builds the toolbar of render-group buttons from a node list that is fetched once and then reused
 * from ComMethods.NodeTagList. It highlights the button whose tag matches the text saved in
 * nodetag.txt next to the executable, or the first button when nothing is saved, and raises Rush
 * with the chosen tag. Clicking a button restyles every button, saves its tag to that file, copies
 * the tag into ComMethods.ZoneTagState and NodeTagState, and raises Rush.
 */
using model;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RenderClient.Control
{
    /// <summary>
    /// RenderGroups.xaml 的交互逻辑
    /// </summary>
    public partial class RenderGroups : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        public RenderGroups()
        {
            InitializeComponent();
            this.DataContext = this;
            // This runs inside the constructor, before any handler can subscribe to Rush, so the
            // initial selection's Rush call reaches nobody; later calls to GetNodeList do raise
            // it.
            GetNodeList();
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Every toolbar item is cast to Button, so an item of any other type would throw
            // InvalidCastException here.
            foreach (Button item in toolbar.Items)
            {
                if (item.Content == btn.Content)
                {
                    item.Style = (Style)this.FindResource("btnGroupStyleS");
                }
                else
                {
                    item.Style = (Style)this.FindResource("btnGroupStyle");
                }
            }
            // Saving the tag makes this group the preselected one the next time initialNodeList
            // builds the buttons.
            WriteFileNodeTag(btn.Tag?.ToString());
            ComMethods.ZoneTagState = btn.Tag?.ToString();
            ComMethods.NodeTagState = btn.Tag?.ToString();
            tbkTitle.Text = btn.Content + "渲染集群：";
            Rush?.Invoke(btn.Tag?.ToString());
        }
        public event ComMethods.RushGrid Rush;
        public void GetNodeList()
        {
            // The fetch happens only while the cached list is null; afterwards the buttons are
            // rebuilt from the cache.
            if (ComMethods.NodeTagList == null)
            {
                FetchNodeList();
                return;
            }
            initialNodeList(ComMethods.NodeTagList);
        }
        private void initialNodeList(System.Collections.Generic.List<RenderNodeModel> list)
        {
            // Clearing first keeps repeated calls from adding duplicate buttons.
            if (toolbar.Items.Count > 0)
            {
                toolbar.Items.Clear();
            }
            for (int i = 0; i < list.Count(); i++)
            {
                var newGroupBtn = new System.Windows.Controls.Button();
                newGroupBtn.Content = list[i].title;
                newGroupBtn.Tag = list[i].tag;
                // && binds tighter than ||, so a button is selected when the saved text equals its
                // tag, or when the file is missing or empty and it is the first item. A saved tag
                // that matches no item leaves every button unselected, and Rush is not raised.
                if (ReadFileNodeTag().Equals(list[i].tag) || string.IsNullOrEmpty(ReadFileNodeTag()) && i == 0)
                {
                    newGroupBtn.Style = (Style)this.FindResource("btnGroupStyleS");
                    tbkTitle.Text = newGroupBtn.Content + "渲染集群：";
                    ComMethods.ZoneTagState = list[i].tag;
                    ComMethods.NodeTagState = list[i].tag;
                    Rush?.Invoke(newGroupBtn.Tag?.ToString());
                }
                else
                {
                    newGroupBtn.Style = (Style)this.FindResource("btnGroupStyle");
                }
                newGroupBtn.Height = 26;
                newGroupBtn.Click += new RoutedEventHandler(this.Btn_Click);
                toolbar.Items.Add(newGroupBtn);
            }
        }

        private string ReadFileNodeTag()
        {
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nodetag.txt");
            if (File.Exists(fileName))
            {
                // The text is returned exactly as stored, so a trailing newline would stop it from
                // equaling any tag.
                return File.ReadAllText(fileName);
            }
            return String.Empty;
        }
        private void WriteFileNodeTag(string nodeTag)
        {
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nodetag.txt");
            File.WriteAllText(fileName, nodeTag);
        }

        private void FetchNodeList()
        {
            var client = new Billing();
            // The list is cached before the buttons are built, so later GetNodeList calls take the
            // cached branch.
            ComMethods.NodeTagList = ComMethods.JsonDeserializeMethod<RenderNodeModel>(client.GetRenderNode(""));
            initialNodeList(ComMethods.NodeTagList);
        }
        /// <summary>
        /// 属性值发生变化时调用这个方法
        /// </summary>
        /// <param name="name"></param>
        private void OnPropertyChanged(string name)
        {
            //空检查：如果不为空，那么就执行这个方法
            //如果有事件的话，不为空
            //如果是null的时候，不要执行
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }
}

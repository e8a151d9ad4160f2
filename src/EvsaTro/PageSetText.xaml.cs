using System;
using System.Windows;
using System.Windows.Controls;
using L8Driver;
using System.IO;
using Microsoft.Win32;
using MessageBoxDemo.Components;

namespace EvsaTro
{
    /// <summary>
    /// PageSetText.xaml 的交互逻辑
    /// </summary>
    public partial class PageSetText : Page
    {
        /// <summary>
        /// One shared page is created on first access, so its selections survive navigation.
        /// </summary>
        public static PageSetText instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PageSetText();
                return PageSetText._instance;
            }
        }

        private static PageSetText _instance;

        public PageSetText()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Other code can enable or disable the whole page by posting to ENABLE.
            CZNotification.Add("ENABLE", (obj) =>
            {
                IsEnabled = obj;
            });

            // Cleared first because Loaded runs on every navigation to the shared page; both lists
            // show the same profile titles in the same order.
            cb1.Items.Clear();
            foreach (RecordFiles t in Common.JsonData.recordFiles)
            {
                cb1.Items.Add(t.title);
            }
            cb2.Items.Clear();
            foreach (RecordFiles t in Common.JsonData.recordFiles)
            {
                cb2.Items.Add(t.title);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            // The button's Tag picks the action; unrecognized tags do nothing.
            switch (btn.Tag.ToString())
            {
                case "1":
                    if (cb1.SelectedItem == null)
                    {
                        MessageBoxHelper.Info(Utility.LanguageString("set_text_save_other_tips"), Utility.LanguageString("tips"), (callback) =>
                        {

                        },
                        MessageBoxWindow.ButtonType.OK);
                    }
                    else
                    {
                        SaveOtherFile(cb1.SelectedItem.ToString());
                    }
                    break;
                case "2":
                    if (cb2.SelectedItem == null)
                    {
                        MessageBoxHelper.Info(Utility.LanguageString("set_text_read_other_tips"), Utility.LanguageString("tips"), (callback) =>
                        {

                        },
                        MessageBoxWindow.ButtonType.OK);
                    }
                    else
                    {
                        ReadOtherConfig();
                    }
                    break;
                case "3":
                    if (cb1.SelectedValue != null)
                        Common.Config.SaveParam(cb1.SelectedValue.ToString());
                    break;
                case "4":
                    if (cb2.SelectedValue != null)
                    {
                        // Persist the chosen profile as active, then reload the data for it.
                        Common.Config.Configs.Module.module = cb2.SelectedValue.ToString();
                        Common.Config.SaveModule();
                        Common.JsonData.Init();
                    }
                    break;
                default:
                    break;
            }
        }

        private void SaveOtherFile(string configName)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = Utility.LanguageString("set_text_save_other");
            saveFileDialog.DefaultExt = "json";
            saveFileDialog.Filter = "Json files (*.json)|*.json";
            if (saveFileDialog.ShowDialog() == true)
            {
                // The profile folder comes from the title's last character, e.g. a title ending in
                // 3 gives configs\Profile3 under the app directory.
                string configPath = string.Format("{0}EvsaTro\\configs\\Profile{1}", AppDomain.CurrentDomain.BaseDirectory, configName[configName.Length - 1]);
                string userPath = configPath + $@"\user.json";
                // Replaces the in-memory user settings with that profile's file before exporting
                // them.
                Common.Config.user = Common.Config.GetJson(userPath);
                File.WriteAllText(saveFileDialog.FileName, Common.Config.user.ToString());
            }
        }

        private void ReadOtherConfig()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Title = Utility.LanguageString("macro_select_file");
            dialog.Filter = "Json文件(*.json)|*.json";
            if (dialog.ShowDialog() == true)
            {
                // The confirmation text gets the target profile title as its {0} argument.
                MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["set_text_read_other_confirm"], cb2.SelectedValue), Utility.LanguageString("tips"), (callback) =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        Common.Config.ReadConfig(dialog.FileName, cb2.SelectedValue.ToString());
                        // Data is reloaded only when the import went into the active profile.
                        if (cb2.SelectedValue.ToString().EndsWith(Common.Config.Configs.Module.module.ToString()))
                        {
                            Common.JsonData.Init();
                        }
                    }
                },
                MessageBoxWindow.ButtonType.OKCancel);
            }
        }
    }
}

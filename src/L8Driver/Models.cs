using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace L8Driver
{
    /// <summary>
    /// A recorded macro, one entry of JsonData.mouseMacro. Lowercase property names are serialized
    /// by Json.NET as-is, giving the JSON keys id, title, MacroInfos and status. Each entry of
    /// MacroInfos is one step stored as "id interval device flag key key_message". status is the
    /// delay mode: "0" recorded, "1" fixed, "2" zero.
    /// </summary>
    public class Macro : BindableBase
    {
        private string _id;
        private string _title;
        // A new Macro has no steps, so one used when no title matches reads as empty.
        private string[] _MacroInfos = new string[0];
        private string _status;

        public string id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public string[] MacroInfos
        {
            get { return _MacroInfos; }
            set { SetProperty(ref _MacroInfos, value); }
        }

        public string status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
    }

    /// <summary>
    /// One step of the macro being edited, shown in the macro page's step list. id is the time of
    /// the step in milliseconds, flag is "↓" for a press and "↑" for a release, interval is the
    /// delay shown (such as "50ms") and interval_orginal the recorded one.
    /// </summary>
    public class MacroInfo : BindableBase
    {
        private long _id;
        private string _flag;
        private string _key;
        private string _key_message;
        private string _interval;
        private string _interval_orginal;
        private string _device;

        public long id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string flag
        {
            get { return _flag; }
            set { SetProperty(ref _flag, value); }
        }

        public string key
        {
            get { return _key; }
            set { SetProperty(ref _key, value); }
        }

        public string key_message
        {
            get { return _key_message; }
            set { SetProperty(ref _key_message, value); }
        }

        public string interval
        {
            get { return _interval; }
            set { SetProperty(ref _interval, value); }
        }

        public string interval_orginal
        {
            get { return _interval_orginal; }
            set { SetProperty(ref _interval_orginal, value); }
        }

        public string device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }
    }

    /// <summary>
    /// Which buttons of the macro page can be used; the page's DataContext. The flags are bound as
    /// enable3 insert, enable4 undo, enable6 save, enable7 edit, enable21 delay mode and clear,
    /// enable22 the edit box's OK, and the page copies enablelist to the macro list. A button
    /// that works on the steps is enabled only while a macro is selected (macroInfos is not null),
    /// and while recording or inserting only the running toggle, undo (inserting) and save are.
    /// IsEdit is set by the page when the steps change, and save follows it.
    /// </summary>
    public class MacroButtonStatus : BindableBase
    {
        private bool _enable3;
        private bool _enable4;
        private bool _enable6;
        private bool _enable7;
        private bool _enable21;
        private bool _enable22;
        private bool _enablelist = true;
        private bool _IsEdit;
        private MacroInfo _selInfo;

        public bool enable3
        {
            get { return _enable3; }
            set { SetProperty(ref _enable3, value); }
        }

        public bool enable4
        {
            get { return _enable4; }
            set { SetProperty(ref _enable4, value); }
        }

        public bool enable6
        {
            get { return _enable6; }
            set { SetProperty(ref _enable6, value); }
        }

        public bool enable7
        {
            get { return _enable7; }
            set { SetProperty(ref _enable7, value); }
        }

        public bool enable21
        {
            get { return _enable21; }
            set { SetProperty(ref _enable21, value); }
        }

        public bool enable22
        {
            get { return _enable22; }
            set { SetProperty(ref _enable22, value); }
        }

        public bool enablelist
        {
            get { return _enablelist; }
            set { SetProperty(ref _enablelist, value); }
        }

        public bool IsEdit
        {
            get { return _IsEdit; }
            set { SetProperty(ref _IsEdit, value); }
        }

        public MacroInfo selInfo
        {
            get { return _selInfo; }
            set { SetProperty(ref _selInfo, value); }
        }

        /// <summary>
        /// No macro selected: every button that works on the steps is disabled.
        /// </summary>
        public void nomacro_style()
        {
            IsEdit = false;
            enable3 = false;
            enable4 = false;
            enable6 = false;
            enable7 = false;
            enable21 = false;
            enable22 = false;
        }

        /// <summary>
        /// A macro has just been loaded. Insert and undo need steps, and save stays off until the
        /// steps are edited.
        /// </summary>
        public void check_selmacro(ObservableCollection<MacroInfo> macroInfos, bool isSelect = true)
        {
            enable21 = isSelect;
            enable3 = isSelect && macroInfos.Count > 0;
            enable4 = enable3;
            enable6 = isSelect && IsEdit;
        }

        /// <summary>
        /// record_mode 1 starts recording: only the record toggle and save stay on, and the macro
        /// list is locked. Stopping turns the step buttons back on for the selected macro.
        /// </summary>
        public void record_style(int record_mode, ObservableCollection<MacroInfo> macroInfos)
        {
            bool recording = record_mode == 1;
            enablelist = !recording;
            enable21 = !recording && macroInfos != null;
            enable3 = !recording && macroInfos != null && macroInfos.Count > 0;
            enable4 = enable3;
            enable6 = macroInfos != null && (recording || IsEdit || enable6);
            enable7 = !recording && selInfo != null;
            enable22 = enable7;
        }

        /// <summary>
        /// record_mode 2 starts inserting: the insert toggle, undo and save stay on, and the macro
        /// list is locked. Also run after undo and clear, with IsEdit set.
        /// </summary>
        public void insert_style(int record_mode, ObservableCollection<MacroInfo> macroInfos)
        {
            bool inserting = record_mode == 2;
            enablelist = !inserting;
            enable21 = !inserting && macroInfos != null;
            enable3 = macroInfos != null && (inserting || macroInfos.Count > 0);
            enable4 = macroInfos != null && macroInfos.Count > 0;
            enable6 = macroInfos != null && (inserting || IsEdit || enable6);
            enable7 = !inserting && selInfo != null;
            enable22 = enable7;
        }

        /// <summary>
        /// isCreate true while the name box for a new or renamed macro is open, false once it
        /// closes, when the buttons follow the macro then selected.
        /// </summary>
        public void create_style(bool isCreate, ObservableCollection<MacroInfo> macroInfos)
        {
            enablelist = !isCreate;
            enable21 = !isCreate && macroInfos != null;
            enable3 = enable21 && macroInfos.Count > 0;
            enable4 = enable3;
            enable7 = !isCreate && selInfo != null;
            enable22 = enable7;
        }
    }

    /// <summary>
    /// An item of a MainPage's side menu. id is "1" to "6" and picks the page. title is the
    /// language key of the text shown, so the shown text follows the current language each time
    /// the list is bound again.
    /// </summary>
    public class MenuInfo
    {
        public string id { get; set; }

        public string title { get; set; }

        public override string ToString()
        {
            return Utility.LanguageString(title) ?? title;
        }
    }

    /// <summary>
    /// A stored profile in the profile lists: title is its name in the current language, ending in its
    /// number.
    /// </summary>
    public class RecordFiles
    {
        public int number { get; set; }

        public string title
        {
            get { return "set_text_profile".LanguageString() + number; }
        }
    }
}

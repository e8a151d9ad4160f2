using Prism.Mvvm;

namespace L8Driver
{
    /// <summary>
    /// A function a button can be given: key is its language key, name its text in the current language,
    /// code what the device is sent.
    /// </summary>
    public class PredefinedKey
    {
        public string name
        {
            get { return key.LanguageString(); }
        }
        public string key { get; set; }
        public string code { get; set; }
    }

    /// <summary>
    /// One DPI level of the performance page: its number (lv), its shown title, its DPI value and colour (#RRGGBB).
    /// </summary>
    public class MouseSensity : BindableBase
    {
        private string _title;
        private int _value;
        private string _color;

        public int lv { get; set; }

        public string title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public int value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public string color
        {
            get { return _color; }
            set { SetProperty(ref _color, value); }
        }
    }
}

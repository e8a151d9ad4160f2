/*
 * Holds one preset's id, title and content as bindable strings, and each setter calls Prism's
 * SetProperty.
 */
using L8Driver;
using Newtonsoft.Json;
using Prism.Mvvm;
using System.Windows;

namespace L8Max
{
    public class PresetText : BindableBase
    {
        private string _id;
        private string _title;
        private string _content;

        /// <summary>
        /// SetProperty stores the value and raises PropertyChanged only when it differs from the
        /// current one, so bound views refresh on real changes.
        /// </summary>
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
        public string content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }
    }
}

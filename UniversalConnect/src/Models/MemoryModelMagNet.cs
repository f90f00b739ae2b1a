/*
 * Keeps an observable in-memory model of variables, pages and devices, and defines nested types
 * for a variable's metadata, localized descriptions, options and writable conditions. The
 * constructor starts all three collections empty. Replacing a whole collection raises
 * PropertyChanged with the property name as a literal string. Adding or removing items raises no
 * event on this class; each ObservableCollection reports its own item changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UniversalConnect.Models{
    public class MemoryModelMagNet : INotifyPropertyChanged
    {

        public MemoryModelMagNet()
        {

            // Starting the collections non-null lets bindings and callers use Add straight away
            // without null checks.
            Variables = new ObservableCollection<VariableModelMagNet>();

            Pages = new ObservableCollection<PageModel>();

            Devices = new ObservableCollection<DeviceModel>();

        }
        private ObservableCollection<VariableModelMagNet> _variables;
        public ObservableCollection<VariableModelMagNet> Variables
        {
            get { return _variables; }
            // The setter notifies on every assignment, even when the same instance is assigned
            // again. It also accepts null, which would leave Variables null for later readers.
            set { _variables = value;
                OnPropertyChanged("Variables");
            }
        }


        private ObservableCollection<PageModel> _pages;
        public ObservableCollection<PageModel> Pages
        {
            get { return _pages; }
            set { _pages = value;
                OnPropertyChanged("Pages");
            }
        }


        private ObservableCollection<DeviceModel> _devices;
        public ObservableCollection<DeviceModel> Devices
        {
            get { return _devices; }
            set
            {
                _devices = value;
                OnPropertyChanged("Devices");
            }
        }
        /// <summary>
        /// Invokes PropertyChanged through a null-conditional call, so nothing happens when no
        /// handler is attached.
        /// </summary>
        void RaisePropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Uses object.Equals, so for a collection a new instance with identical contents still
        /// counts as a change and notifies. When called from a property setter, CallerMemberName
        /// fills in that property's name.
        /// </summary>
        private void Set<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return;
            }

            storage = value;
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        [Serializable]
        public class I18NString
        {
            public string Lang { get; set; }
            public string Value { get; set; }
        }
        [Serializable]
        public class WritableCondition
        {
            public string Mode { get; set; }
            public WrCondition Condition { get; set; }
        }
        public class WrCondition
        {
            public string Variable { get; set; }
            public string Value { get; set; }
        }
        /// <summary>
        /// Holds one variable's metadata. Value, Default, Minimum and Maximum are all strings
        /// whatever Type says, so any numeric range check has to parse them first.
        /// </summary>
        [Serializable]
        public class VariableModelMagNet
        {
            public uint ID { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            private ObservableCollection<I18NString> _I18NDescriptions;
            /// <summary>
            /// Created on first read, so the getter never returns null. With no setter, callers
            /// fill the list through Add rather than assigning a new one.
            /// </summary>
            public ObservableCollection<I18NString> I18NDescriptions
            {
                get
                {
                    if (_I18NDescriptions == null)
                    {
                        _I18NDescriptions = new ObservableCollection<I18NString>();
                    }
                    return _I18NDescriptions;
                }
            }
            public uint Address { get; set; }
            public uint ExternalId { get; set; }
            public uint ExecutionMask { get; set; }
            public BoardDataType Type { get; set; }
            public bool IsSizeFixed { get; set; }
            public uint Size { get; set; }
            public string Value { get; set; }
            public string Default { get; set; }
            public string Minimum { get; set; }
            public string Maximum { get; set; }
            private ObservableCollection<OptionModel> _optionsSet;
            /// <summary>
            /// Created lazily and getter-only, like I18NDescriptions, so it is never null.
            /// </summary>
            public ObservableCollection<OptionModel> OptionsSet
            {
                get
                {
                    if (_optionsSet == null)
                    {
                        _optionsSet = new ObservableCollection<OptionModel>();
                    }
                    return _optionsSet;
                }
            }
            public string Factory { get; set; }
            public string FactoryIndex { get; set; }
            public string Consumer { get; set; }
            public string ConsumerIndex { get; set; }
            public string VariableCategory { get; set; }
            private ObservableCollection<WritableCondition> _writableConditions;
            /// <summary>
            /// Created lazily on first access and never null. Each entry pairs a Mode string with a
            /// variable-name and value condition.
            /// </summary>
            public ObservableCollection<WritableCondition> WritableConditions
            {
                get
                {
                    if (_writableConditions == null)
                    {
                        _writableConditions = new ObservableCollection<WritableCondition>();
                    }
                    return _writableConditions;
                }
            }
        }
    }
}

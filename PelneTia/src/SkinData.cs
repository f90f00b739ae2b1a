/*
 * Holds an application's branding values (title, colours, logos, icon, web address, software info
 * and manual visibility) as properties that raise change notifications, on one shared object
 * created on first use. ObservableObject supplies the PropertyChanged event and the helper that
 * raises it. Each SkinData setter compares the incoming value with its backing field and raises
 * the event, named after the property, only when the two differ. SkinDescriptor is a plain bag of
 * fields with no notifications, and it is stored apart from the Brand properties, so setting one
 * leaves the other unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Resources;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PelneTia
{
    /// <summary>
    /// Base class that gives data-bound objects a PropertyChanged event; derived classes raise it
    /// through OnPropertyChanged after they store a new value.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When no name is passed, CallerMemberName fills in the calling member's name. SkinData's
        /// setters pass literal strings instead, so each string must match its property exactly, or
        /// bindings on that property will not refresh.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null, and invoking it would throw a
            // NullReferenceException, so the event is raised only when someone is listening.
            if (this.PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Conditional("DEBUG") means the compiler drops calls to this method from builds where
        /// DEBUG is not defined. DebuggerStepThrough makes the debugger step over its body.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.DebuggerStepThrough]
        public virtual void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                // When ThrowOnInvalidPropertyName is false, an unknown name is let through and
                // nothing is reported.
                string msg = "Invalid property name: " + propertyName;

                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        /// <summary>
        /// The private setter means the value stays false unless a derived class overrides the
        /// getter.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

    }

    public class SkinData : ObservableObject
    {
        /// <summary>
        /// A mutable group of public fields. Writing to a field raises no notification, so bound
        /// views see new contents only after a different descriptor object is assigned to
        /// SkinSettings.
        /// </summary>
        public class SkinDescriptor
        {
            public string MainTitle;

            /// <summary>
            /// Separate ARGB components, each a byte in the range 0 to 255.
            /// </summary>
            public byte MainColorAlfa;
            public byte MainColorRed;
            public byte MainColorGreen;
            public byte MainColorBlue;

            /// <summary>
            /// Colours, images and addresses are kept as plain strings, and their format is not
            /// checked.
            /// </summary>
            public string MainColor;
            public string MainColorBorder;
            public string ColorLight;
            public string ColorHeaders;
            public string ColorTab;
            public string Logo;
            public string LogoFull;
            public string Icon;
            public string WebAddress;

            public string SoftwareUri;
            public string SoftwareInfo;

            /// <summary>
            /// Left unset, this is Visibility.Visible, the enum's zero value.
            /// </summary>
            public Visibility ManualVisibility;
        };

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        static SkinData _instance = null;

        private string _brandMainTitle;
        private byte _brandMainColorAlfa;
        private byte _brandMainColorRed;
        private byte _brandMainColorGreen;
        private byte _brandMainColorBlue;
        private string _brandMainColor;
        private string _brandMainColorLight;
        private string _brandMainColorTab;
        private string _brandMainColorHead;
        private string _brandMainLogo;
        private string _brandMainLogoFull;
        private string _brandMainIcon;
        private string _brandMainWebAddress;
        private string _brandMainSwUri;
        private string _brandMainSwInfo;
        private Visibility _brandMainManualVisibility;

        private SkinDescriptor _skinSettings;

        /// <summary>
        /// Creates the object on the first read and returns that same object on later reads. The
        /// constructor is still public, so separately created SkinData objects do not share its
        /// values.
        /// </summary>
        public static SkinData Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SkinData();

                return _instance;
            }
        }

        public string BrandMainTitle
        {
            get { return _brandMainTitle; }
            set
            {
                // String comparison here is by value. Setting the title to "Home" twice in a row
                // raises the event once; setting it to null when it is already null raises
                // nothing.
                if (value != this._brandMainTitle)
                {
                    this._brandMainTitle = value; OnPropertyChanged("BrandMainTitle");
                }
            }
        }

        public byte BrandMainColorAlfa
        {
            get { return _brandMainColorAlfa; }
            set
            {
                // Byte comparison: changing alpha from 255 to 128 raises BrandMainColorAlfa, while
                // assigning 128 again does nothing.
                if (value != this._brandMainColorAlfa)
                {
                    this._brandMainColorAlfa = value; OnPropertyChanged("BrandMainColorAlfa");
                }
            }
        }

        public byte BrandMainColorRed
        {
            get { return _brandMainColorRed; }
            set
            {
                if (value != this._brandMainColorRed)
                {
                    this._brandMainColorRed = value; OnPropertyChanged("BrandMainColorRed");
                }
            }
        }

        public byte BrandMainColorGreen
        {
            get { return _brandMainColorGreen; }
            set
            {
                if (value != this._brandMainColorGreen)
                {
                    this._brandMainColorGreen = value; OnPropertyChanged("BrandMainColorGreen");
                }
            }
        }

        public byte BrandMainColorBlue
        {
            get { return _brandMainColorBlue; }
            set
            {
                if (value != this._brandMainColorBlue)
                {
                    this._brandMainColorBlue = value; OnPropertyChanged("BrandMainColorBlue");
                }
            }
        }

        /// <summary>
        /// The colour text is stored exactly as given. Changing it does not touch the byte
        /// component properties, and they do not change it.
        /// </summary>
        public string BrandMainColor
        {
            get { return _brandMainColor; }
            set
            {
                if (value != this._brandMainColor)
                {
                    this._brandMainColor = value; OnPropertyChanged("BrandMainColor");
                }
            }
        }

        public string BrandMainColorLight
        {
            get { return _brandMainColorLight; }
            set
            {
                if (value != this._brandMainColorLight)
                {
                    this._brandMainColorLight = value; OnPropertyChanged("BrandMainColorLight");
                }
            }
        }

        public string BrandMainColorTab
        {
            get { return _brandMainColorTab; }
            set
            {
                if (value != this._brandMainColorTab)
                {
                    this._brandMainColorTab = value; OnPropertyChanged("BrandMainColorTab");
                }
            }
        }

        public string BrandMainColorHead
        {
            get { return _brandMainColorHead; }
            set
            {
                if (value != this._brandMainColorHead)
                {
                    this._brandMainColorHead = value; OnPropertyChanged("BrandMainColorHead");
                }
            }
        }

        /// <summary>
        /// The stored string is passed to bindings unchanged; nothing checks that it points to an
        /// existing image.
        /// </summary>
        public string BrandMainLogo
        {
            get { return _brandMainLogo; }
            set
            {
                if (value != this._brandMainLogo)
                {
                    this._brandMainLogo = value; OnPropertyChanged("BrandMainLogo");
                }
            }
        }

        public string BrandMainLogoFull
        {
            get { return _brandMainLogoFull; }
            set
            {
                if (value != this._brandMainLogoFull)
                {
                    this._brandMainLogoFull = value; OnPropertyChanged("BrandMainLogoFull");
                }
            }
        }

        public string BrandMainIcon
        {
            get { return _brandMainIcon; }
            set
            {
                if (value != this._brandMainIcon)
                {
                    this._brandMainIcon = value; OnPropertyChanged("BrandMainIcon");
                }
            }
        }

        public string BrandMainWebAddress
        {
            get { return _brandMainWebAddress; }
            set
            {
                if (value != this._brandMainWebAddress)
                {
                    this._brandMainWebAddress = value; OnPropertyChanged("BrandMainWebAddress");
                }
            }
        }

        public string BrandMainSwUri
        {
            get { return _brandMainSwUri; }
            set
            {
                if (value != this._brandMainSwUri)
                {
                    this._brandMainSwUri = value; OnPropertyChanged("BrandMainSwUri");
                }
            }
        }

        public string BrandMainSwInfo
        {
            get { return _brandMainSwInfo; }
            set
            {
                if (value != this._brandMainSwInfo)
                {
                    this._brandMainSwInfo = value; OnPropertyChanged("BrandMainSwInfo");
                }
            }
        }

        public Visibility BrandMainManualVisibility
        {
            get { return _brandMainManualVisibility; }
            set
            {
                // Enum values compare by number, so assigning the current Visibility again raises
                // no event.
                if (value != this._brandMainManualVisibility)
                {
                    this._brandMainManualVisibility = value; OnPropertyChanged("BrandMainManualVisibility");
                }
            }
        }

        public SkinDescriptor SkinSettings
        {
            get { return _skinSettings; }
            set
            {
                // SkinDescriptor does not overload ==, so this compares references. Assigning the
                // same object again after editing its fields raises nothing, while a new object
                // with identical contents still raises SkinSettings.
                if (value != this._skinSettings)
                {
                    this._skinSettings = value; OnPropertyChanged("SkinSettings");
                }
            }
        }
    }
}

/*
 * Backs one message box through data binding. A single shared object carries the icon, title,
 * message text, exit-button visibility and the user's answer, and each of these raises a change
 * notification only when its value really changes. The two relay commands write the answer: the
 * option button sets Result to OK and the exit button sets it to Cancelled, so a caller can watch
 * Result leave None. The read-only properties at the end pass other shared instances through, so
 * the same binding source also reaches device parameters, skin, resources, connection, UI elements
 * and file settings.
 */
using PelneTia;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using WPFLocalizeExtension.Engine;

namespace CyvaLio.Utility {
    public class MessageTool : ObservableObject {

        /// <summary>
        /// The values are stored as plain ints and used as given; nothing in this class converts
        /// them to the PackIconKind that Icon holds.
        /// </summary>
        public enum MessageBoxIcons : int {
            Info = 0x0F90,
            Warning = 0x00CD,
            Error = 0x00C4,
            Question = 0x0E9C
        }

        public enum MessageBoxResult : int {
            None,
            OK,
            Cancelled
        }

        /// <summary>
        /// Filled on the first read of Instance and kept after that. The public constructor can
        /// still make separate objects that do not share this state.
        /// </summary>
        static MessageTool _instance;

        /// <summary>
        /// Starts with no answer and with the exit button shown.
        /// </summary>
        public MessageTool() {
            Result = MessageBoxResult.None;
            ButtonExitVisibility = Visibility.Visible;
        }

        public static MessageTool Instance {
            get {
                if (_instance == null) {
                    _instance = new MessageTool();
                }
                return _instance;
            }
        }

        private PackIconKind _icon;
        public PackIconKind Icon {
            get { return _icon; }
            set {
                if (_icon != value) {
                    _icon = value;
                    OnPropertyChanged("Icon");
                }
            }
        }

        private string _title;
        public string Title {
            get { return _title; }
            set {
                if (_title != value) {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        private string _message;
        public string Message {
            get { return _message; }
            set {
                if (_message != value) {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        MessageBoxResult _result;
        /// <summary>
        /// The setter ignores an unchanged value, so a box that already holds OK does not notify
        /// again on a second OK click. Set Result back to None before reusing the shared instance
        /// if anything waits for a change.
        /// </summary>
        public MessageBoxResult Result {
            get { return _result; }
            set {
                if (_result != value) {
                    _result = value;
                    OnPropertyChanged("Result");
                }
            }
        }

        private System.Windows.Input.ICommand _buttonOptionCmd;       
        /// <summary>
        /// Created on the first read and then reused, so every binding gets the same command
        /// object; the command parameter is ignored.
        /// </summary>
        public System.Windows.Input.ICommand ButtonOptionCmd {
            get {
                if (_buttonOptionCmd == null) {
                    _buttonOptionCmd = new RelayCommand(param => ButtonOption());
                }
                return _buttonOptionCmd;
            } 
        }
        private void ButtonOption() {
            Result = MessageBoxResult.OK;
        }

        private System.Windows.Input.ICommand _buttonExitCmd;
        public System.Windows.Input.ICommand ButtonExitCmd {
            get {
                if (_buttonExitCmd == null) {
                    _buttonExitCmd = new RelayCommand(param => ButtonExit());
                }
                return _buttonExitCmd;
            }
        }
        private void ButtonExit() {
            Result = MessageBoxResult.Cancelled;
        }

        private Visibility _buttonExitVisibility;
        public Visibility ButtonExitVisibility {
            get { return _buttonExitVisibility; }
            set {
                if (_buttonExitVisibility != value) {
                    _buttonExitVisibility = value;
                    OnPropertyChanged("ButtonExitVisibility");
                }
            }
        }

        // Data
        public Parameters DeviceParameters {
            // Each of these returns the other class's shared instance on every read, so bindings
            // see that object's current state.
            get {
                return UniversalConnect.Memory.Parameters.Instance;
            }
        }
        public SkinData ActiveSkin {
            get {
                return SkinData.Instance;
            }
        }
        public CommonResources CommResources {
            get {
                return CommonResources.Instance;
            }
        }
        public ConnectionManager Connection {
            get {
                return ConnectionManager.Instance;
            }
        }
        // UI components
        public UIElements UserInterface {
            get {
                return UIElements.Instance;
            }
        }
        public FileCfgManager Files {
            get {
                return FileCfgManager.Instance;
            }
        }
    }
}

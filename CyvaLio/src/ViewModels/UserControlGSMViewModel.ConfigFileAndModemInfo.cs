/*
 * Backs part of the GSM configuration screen: the hour cells 12 through 23 of the FTP schedule
 * grid, the commands and file-state flags for creating, saving and loading a user configuration
 * file, and the periodic reads of modem status and modem identity over the device connection. Each
 * hour cell's select flag sets or clears one bit of Loc_FTP_Hour and recolors that cell. Saving
 * first copies the on-screen phone and email fields into the Phone and Email objects, then
 * serializes them to XML together with the four schedules. Loading deserializes that XML and
 * pushes the entries back into the screen fields and schedule masks. A ten-second timer reads GSM
 * status only while CommResources.GSM_RefreshData is set, and a modem info read is retried up to
 * twice before the data download timer is started anyway.
 */
using System;
using System.Linq;
using UniversalConnect;
using System.Windows;
using System.Windows.Input;
using UniversalConnect.StdCommands;
using System.Windows.Media;
using WPFLocalizeExtension.Engine;
using System.Xml.Serialization;
using System.IO;

namespace CyvaLio.ViewModels
{
    public partial class UserControlGSMViewModel : ObservableObject
    {
        /// <summary>
        /// Background brush of the hour-12 cell. The equality test compares brush references, so it
        /// only skips the notification when the very same brush object is assigned again.
        /// </summary>
        public Brush FTP_Hour12_cell_bkg
        {
            get
            {
                return _FTP_Hour12_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour12_cell_bkg) return;
                _FTP_Hour12_cell_bkg = value;
                OnPropertyChanged("FTP_Hour12_cell_bkg");
            }
        }

        /// <summary>
        /// Selection state of the hour-12 cell, kept in step with bit 12 of Loc_FTP_Hour. The
        /// setter acts only on a real change, so setting the current value again neither recolors
        /// the cell nor touches the mask.
        /// </summary>
        public bool FTP_Hour12_cell_select
        {
            get
            {
                return _FTP_Hour12_cell_select;
            }
            set
            {
                if (value != _FTP_Hour12_cell_select)
                {
                    _FTP_Hour12_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour12_cell_bkg = Brushes.White;
                        // Clearing uses the complement of bit 12 (0x1000), so every other hour bit
                        // survives. For example, 0x00003000 becomes 0x00002000.
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFFFEFFF;
                    }
                    else
                    {
                        FTP_Hour12_cell_bkg = Brushes.LightBlue;
                        // Setting ORs in bit 12, so a mask of 0x00000000 becomes 0x00001000. The
                        // cell turns light blue to show it is selected.
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00001000;
                    }
                    OnPropertyChanged("FTP_Hour12_cell_select");
                }
            }
        }

        /// <summary>
        /// Background brush of the hour-13 cell. It uses the same reference comparison as the other
        /// cell brushes.
        /// </summary>
        public Brush FTP_Hour13_cell_bkg
        {
            get
            {
                return _FTP_Hour13_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour13_cell_bkg) return;
                _FTP_Hour13_cell_bkg = value;
                OnPropertyChanged("FTP_Hour13_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-13 cell, mapped to bit 13 (0x2000) of Loc_FTP_Hour. Deselecting restores a light
        /// gray brush instead of white.
        /// </summary>
        public bool FTP_Hour13_cell_select
        {
            get
            {
                return _FTP_Hour13_cell_select;
            }
            set
            {
                if (value != _FTP_Hour13_cell_select)
                {
                    _FTP_Hour13_cell_select = value;
                    if (value == false)
                    {
                        // A new SolidColorBrush is built on each deselect, so the reference check
                        // in FTP_Hour13_cell_bkg never matches it and the change notification is
                        // always raised.
                        FTP_Hour13_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFFFDFFF;
                    }
                    else
                    {
                        FTP_Hour13_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00002000;
                    }
                    OnPropertyChanged("FTP_Hour13_cell_select");
                }
            }
        }

        public Brush FTP_Hour14_cell_bkg
        {
            get
            {
                return _FTP_Hour14_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour14_cell_bkg) return;
                _FTP_Hour14_cell_bkg = value;
                OnPropertyChanged("FTP_Hour14_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-14 cell, mapped to bit 14 (0x4000). Deselecting restores a white brush.
        /// </summary>
        public bool FTP_Hour14_cell_select
        {
            get
            {
                return _FTP_Hour14_cell_select;
            }
            set
            {
                if (value != _FTP_Hour14_cell_select)
                {
                    _FTP_Hour14_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour14_cell_bkg = Brushes.White;
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFFFBFFF;
                    }
                    else
                    {
                        FTP_Hour14_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00004000;
                    }
                    OnPropertyChanged("FTP_Hour14_cell_select");
                }
            }
        }

        public Brush FTP_Hour15_cell_bkg
        {
            get
            {
                return _FTP_Hour15_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour15_cell_bkg) return;
                _FTP_Hour15_cell_bkg = value;
                OnPropertyChanged("FTP_Hour15_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-15 cell, mapped to bit 15 (0x8000). Deselecting restores a new light gray brush.
        /// </summary>
        public bool FTP_Hour15_cell_select
        {
            get
            {
                return _FTP_Hour15_cell_select;
            }
            set
            {
                if (value != _FTP_Hour15_cell_select)
                {
                    _FTP_Hour15_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour15_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFFF7FFF;
                    }
                    else
                    {
                        FTP_Hour15_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00008000;
                    }
                    OnPropertyChanged("FTP_Hour15_cell_select");
                }
            }
        }

        public Brush FTP_Hour16_cell_bkg
        {
            get
            {
                return _FTP_Hour16_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour16_cell_bkg) return;
                _FTP_Hour16_cell_bkg = value;
                OnPropertyChanged("FTP_Hour16_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-16 cell, mapped to bit 16 (0x10000). This is the first bit above the low 16 bits,
        /// so the clear mask is 0xFFFEFFFF.
        /// </summary>
        public bool FTP_Hour16_cell_select
        {
            get
            {
                return _FTP_Hour16_cell_select;
            }
            set
            {
                if (value != _FTP_Hour16_cell_select)
                {
                    _FTP_Hour16_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour16_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFFEFFFF;
                    }
                    else
                    {
                        FTP_Hour16_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00010000;
                    }
                    OnPropertyChanged("FTP_Hour16_cell_select");
                }
            }
        }

        public Brush FTP_Hour17_cell_bkg
        {
            get
            {
                return _FTP_Hour17_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour17_cell_bkg) return;
                _FTP_Hour17_cell_bkg = value;
                OnPropertyChanged("FTP_Hour17_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-17 cell, mapped to bit 17 (0x20000). Deselecting restores a white brush.
        /// </summary>
        public bool FTP_Hour17_cell_select
        {
            get
            {
                return _FTP_Hour17_cell_select;
            }
            set
            {
                if (value != _FTP_Hour17_cell_select)
                {
                    _FTP_Hour17_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour17_cell_bkg = Brushes.White;
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFFDFFFF;
                    }
                    else
                    {
                        FTP_Hour17_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00020000;
                    }
                    OnPropertyChanged("FTP_Hour17_cell_select");
                }
            }
        }

        public Brush FTP_Hour18_cell_bkg
        {
            get
            {
                return _FTP_Hour18_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour18_cell_bkg) return;
                _FTP_Hour18_cell_bkg = value;
                OnPropertyChanged("FTP_Hour18_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-18 cell, mapped to bit 18 (0x40000). Deselecting restores a new light gray brush.
        /// </summary>
        public bool FTP_Hour18_cell_select
        {
            get
            {
                return _FTP_Hour18_cell_select;
            }
            set
            {
                if (value != _FTP_Hour18_cell_select)
                {
                    _FTP_Hour18_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour18_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFFBFFFF;
                    }
                    else
                    {
                        FTP_Hour18_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00040000;
                    }
                    OnPropertyChanged("FTP_Hour18_cell_select");
                }
            }
        }

        public Brush FTP_Hour19_cell_bkg
        {
            get
            {
                return _FTP_Hour19_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour19_cell_bkg) return;
                _FTP_Hour19_cell_bkg = value;
                OnPropertyChanged("FTP_Hour19_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-19 cell, mapped to bit 19 (0x80000). Deselecting restores a white brush.
        /// </summary>
        public bool FTP_Hour19_cell_select
        {
            get
            {
                return _FTP_Hour19_cell_select;
            }
            set
            {
                if (value != _FTP_Hour19_cell_select)
                {
                    _FTP_Hour19_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour19_cell_bkg = Brushes.White;
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFF7FFFF;
                    }
                    else
                    {
                        FTP_Hour19_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00080000;
                    }
                    OnPropertyChanged("FTP_Hour19_cell_select");
                }
            }
        }

        public Brush FTP_Hour20_cell_bkg
        {
            get
            {
                return _FTP_Hour20_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour20_cell_bkg) return;
                _FTP_Hour20_cell_bkg = value;
                OnPropertyChanged("FTP_Hour20_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-20 cell, mapped to bit 20 (0x100000). Deselecting restores a white brush.
        /// </summary>
        public bool FTP_Hour20_cell_select
        {
            get
            {
                return _FTP_Hour20_cell_select;
            }
            set
            {
                if (value != _FTP_Hour20_cell_select)
                {
                    _FTP_Hour20_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour20_cell_bkg = Brushes.White;
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFEFFFFF;
                    }
                    else
                    {
                        FTP_Hour20_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00100000;
                    }
                    OnPropertyChanged("FTP_Hour20_cell_select");
                }
            }
        }

        public Brush FTP_Hour21_cell_bkg
        {
            get
            {
                return _FTP_Hour21_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour21_cell_bkg) return;
                _FTP_Hour21_cell_bkg = value;
                OnPropertyChanged("FTP_Hour21_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-21 cell, mapped to bit 21 (0x200000). Deselecting restores a new light gray brush.
        /// </summary>
        public bool FTP_Hour21_cell_select
        {
            get
            {
                return _FTP_Hour21_cell_select;
            }
            set
            {
                if (value != _FTP_Hour21_cell_select)
                {
                    _FTP_Hour21_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour21_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFDFFFFF;
                    }
                    else
                    {
                        FTP_Hour21_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00200000;
                    }
                    OnPropertyChanged("FTP_Hour21_cell_select");
                }
            }
        }

        public Brush FTP_Hour22_cell_bkg
        {
            get
            {
                return _FTP_Hour22_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour22_cell_bkg) return;
                _FTP_Hour22_cell_bkg = value;
                OnPropertyChanged("FTP_Hour22_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-22 cell, mapped to bit 22 (0x400000). Deselecting restores a white brush.
        /// </summary>
        public bool FTP_Hour22_cell_select
        {
            get
            {
                return _FTP_Hour22_cell_select;
            }
            set
            {
                if (value != _FTP_Hour22_cell_select)
                {
                    _FTP_Hour22_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour22_cell_bkg = Brushes.White;
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFFBFFFFF;
                    }
                    else
                    {
                        FTP_Hour22_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00400000;
                    }
                    OnPropertyChanged("FTP_Hour22_cell_select");
                }
            }
        }

        public Brush FTP_Hour23_cell_bkg
        {
            get
            {
                return _FTP_Hour23_cell_bkg;
            }

            set
            {
                if (value == _FTP_Hour23_cell_bkg) return;
                _FTP_Hour23_cell_bkg = value;
                OnPropertyChanged("FTP_Hour23_cell_bkg");
            }
        }

        /// <summary>
        /// Hour-23 cell, mapped to bit 23 (0x800000), the highest hour bit handled in this file.
        /// Bits 24 to 31 of Loc_FTP_Hour are never changed by these setters.
        /// </summary>
        public bool FTP_Hour23_cell_select
        {
            get
            {
                return _FTP_Hour23_cell_select;
            }
            set
            {
                if (value != _FTP_Hour23_cell_select)
                {
                    _FTP_Hour23_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour23_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Example: with hours 22 and 23 selected the mask holds 0x00C00000, and
                        // deselecting hour 23 leaves 0x00400000.
                        Loc_FTP_Hour = Loc_FTP_Hour & 0xFF7FFFFF;
                    }
                    else
                    {
                        FTP_Hour23_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour = Loc_FTP_Hour | 0x00800000;
                    }
                    OnPropertyChanged("FTP_Hour23_cell_select");
                }
            }
        }

        /// <summary>
        /// The command is created on first access and cached, so every binding shares one
        /// RelayCommand instance.
        /// </summary>
        public ICommand Reset_FTP_ScheduleCmd
        {
            get
            {
                if (_reset_FTP_ScheduleCmd == null)
                {
                    _reset_FTP_ScheduleCmd = new RelayCommand(param => this.Reset_FTP_Schedule());
                }
                return _reset_FTP_ScheduleCmd;
            }
        }

        /// <summary>
        /// Re-runs the FTP schedule setup with a false argument. It then marks the configuration as
        /// changed, so both save commands become available.
        /// </summary>
        private void Reset_FTP_Schedule()
        {
            FTP_Init(false);
            // Assigning Brushes.Yellow is what triggers the save-enabling branch in
            // FileNameBackground.
            FileNameBackground = Brushes.Yellow;
        }

        /// <summary>
        /// Lazily creates the command that runs FileCfgInit to start a new user configuration.
        /// </summary>
        public ICommand NewUserConfig
        {
            get
            {
                if (_gsm_newUserConfig == null)
                {
                    _gsm_newUserConfig = new RelayCommand(param => this.FileCfgInit());
                }
                return _gsm_newUserConfig;
            }
        }

        /// <summary>
        /// Lazily creates the Save As command, which asks for a file name before writing.
        /// </summary>
        public ICommand GSM_SaveAsUserConfig
        {
            get
            {
                if (_gsm_saveAsUserConfig == null)
                {
                    _gsm_saveAsUserConfig = new RelayCommand(param => this.GSM_SaveAsConfigToFile());
                }
                return _gsm_saveAsUserConfig;
            }
        }

        public ICommand GSM_SaveUserConfig
        {
            get
            {
                if (_gsm_saveUserConfig == null)
                {
                    // Saves to the file last opened or saved. If OpenedFileName is still null, the
                    // StreamWriter constructor throws and the write method's catch shows the
                    // message.
                    _gsm_saveUserConfig = new RelayCommand(param => this.GSM_WriteParametersFile(OpenedFileName));
                }
                return _gsm_saveUserConfig;
            }
        }

        /// <summary>
        /// Path of the configuration file currently associated with the screen. It is set after a
        /// Save As dialog and after a successful load.
        /// </summary>
        public string OpenedFileName
        {
            get
            {
                return _openedFileName;
            }
            set
            {
                if (value != _openedFileName)
                {
                    _openedFileName = value;
                    OnPropertyChanged("OpenedFileName");
                }
            }
        }

        /// <summary>
        /// Colour of the file name display, which also serves as the file-state marker: Yellow
        /// means modified, LightGreen means just saved, White means just loaded.
        /// </summary>
        public Brush FileNameBackground
        {
            get
            {
                return _fileNameBackground;
            }

            set
            {
                if (value == _fileNameBackground) return;
                _fileNameBackground = value;
                // The check compares references, so only the shared Brushes.Yellow instance
                // enables saving. No other colour disables either save command here.
                if (_fileNameBackground == Brushes.Yellow)
                {
                    SaveFileAsEnabled = true;
                    SaveFileEnabled = true;
                }
                OnPropertyChanged("FileNameBackground");
            }
        }

        /// <summary>
        /// Enables the plain Save command. It is turned on by a yellow background, a Save As or a
        /// successful load, and this file never turns it off.
        /// </summary>
        public bool SaveFileEnabled
        {
            get
            {
                return _saveFileEnabled;
            }
            set
            {
                if (value != _saveFileEnabled)
                {
                    _saveFileEnabled = value;
                    OnPropertyChanged("SaveFileEnabled");
                }
            }
        }

        /// <summary>
        /// Enables the Save As command. It is turned on by a yellow background or a successful
        /// load.
        /// </summary>
        public bool SaveFileAsEnabled
        {
            get
            {
                return _saveFileAsEnabled;
            }
            set
            {
                if (value != _saveFileAsEnabled)
                {
                    _saveFileAsEnabled = value;
                    OnPropertyChanged("SaveFileAsEnabled");
                }
            }
        }

        /// <summary>
        /// Copies the editable screen fields into the five phone and five email objects that get
        /// serialized. The area-code prefixes come from the shared CommonResources singleton
        /// instead of from this view model.
        /// </summary>
        public void GSM_CopyParamToClass()
        {
            Phone1.Name = Phone1_Name;
            // Each phone takes its prefix from the area code with the same index, so AreaCode1 to
            // AreaCode5 must stay paired with Phone1 to Phone5.
            Phone1.Prefix = CommonResources.Instance.AreaCode1;
            Phone1.Number = Phone1_Number;

            Phone2.Name = Phone2_Name;
            Phone2.Prefix = CommonResources.Instance.AreaCode2;
            Phone2.Number = Phone2_Number;

            Phone3.Name = Phone3_Name;
            Phone3.Prefix = CommonResources.Instance.AreaCode3;
            Phone3.Number = Phone3_Number;

            Phone4.Name = Phone4_Name;
            Phone4.Prefix = CommonResources.Instance.AreaCode4;
            Phone4.Number = Phone4_Number;

            Phone5.Name = Phone5_Name;
            Phone5.Prefix = CommonResources.Instance.AreaCode5;
            Phone5.Number = Phone5_Number;

            Email1.Name = Email1_Name;
            Email1.Address = Email1_Address;

            Email2.Name = Email2_Name;
            Email2.Address = Email2_Address;

            Email3.Name = Email3_Name;
            Email3.Address = Email3_Address;

            Email4.Name = Email4_Name;
            Email4.Address = Email4_Address;

            Email5.Name = Email5_Name;
            Email5.Address = Email5_Address;
        }

        /// <summary>
        /// Shows a save dialog in the configuration folder, with overwrite confirmation, and writes
        /// the file only if the user confirms.
        /// </summary>
        public void GSM_SaveAsConfigToFile()
        {
            Microsoft.Win32.SaveFileDialog saveCfgFile = new Microsoft.Win32.SaveFileDialog();
            saveCfgFile.InitialDirectory = CommonResources.Instance.ConfFolder;
            saveCfgFile.OverwritePrompt = true;
            saveCfgFile.DefaultExt = ".cfg";
            // The suggested name joins the converter id, the sensor id and a timestamp with
            // underscores, giving a shape such as converter_sensor_timestamp.
            saveCfgFile.FileName = UserInterface.ConverterId.ValAsString + "_" + UserInterface.SensorId.ValAsString + "_" + DateTime.Now.ToString("yyyyMMddhhmmss");
            saveCfgFile.Filter = "GSM Configuration file (*.gsm)|*.gsm|All files (*.*)|*.*";

            // Show save file dialog box
            if (saveCfgFile.ShowDialog() == true)
            {
                // GSM_WriteParametersFile shows its own errors and does not report failure to this
                // method, so the three lines below run whether or not the write succeeded.
                GSM_WriteParametersFile(saveCfgFile.FileName);
                OpenedFileName = saveCfgFile.FileName;
                SaveFileEnabled = true;
            }
        }

        /// <summary>
        /// Serializes the phonebook, the email book and the four schedules to XML at the given
        /// path. On success it sets the parameters-downloaded flag, shows a localized confirmation
        /// and marks the file state green.
        /// </summary>
        private void GSM_WriteParametersFile(string filename)
        {
            // Must run first so that the Phone and Email objects hold the current screen values
            // before they are placed in the configuration.
            GSM_CopyParamToClass();  // Environment to Class
            XmlSerializer serializer = new XmlSerializer(typeof(GSM_Configuration));
            try
            {
                // StreamWriter creates the file or overwrites it. A bad or null path throws here
                // and is handled by the catch below, so nothing after this line runs.
                TextWriter writer = new StreamWriter(filename);
                // The configuration holds references to this view model's Phone, Email and
                // schedule objects, so it serializes their values as they stand at this moment.
                GSM_Configuration config = new GSM_Configuration();
                // Copy Phonebook
                config.Phone1 = Phone1;
                config.Phone2 = Phone2;
                config.Phone3 = Phone3;
                config.Phone4 = Phone4;
                config.Phone5 = Phone5;

                //Copy Email Book
                config.Email1 = Email1;
                config.Email2 = Email2;
                config.Email3 = Email3;
                config.Email4 = Email4;
                config.Email5 = Email5;

                // Copy Scheduling
                config.SMS_Schedule = SMS_Schedule;
                config.EMAIL_Schedule = EMAIL_Schedule;
                config.ELOG_Schedule = ELOG_Schedule;
                config.FTP_Schedule = FTP_Schedule;

                // The file is written only if Serialize completes. Any serialization exception
                // skips the flag, the message and the green marker.
                serializer.Serialize(writer, config);
                writer.Close();
                // This shared flag is only set after a successful write.
                CommResources.GSM_ParametersDownloaded = true;
                UserInterface.ShowSystemMSG(LocalizeDictionary.Instance.GetLocalizedObject("saveFileMessage", null, LocalizeDictionary.Instance.Culture).ToString());
                // LightGreen is not Yellow, so the save commands keep their current enabled state.
                FileNameBackground = Brushes.LightGreen;
            }
            catch (System.Exception ex)
            {
                // Every failure, from opening the file through serialization, is reported only as
                // a message box.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Lazily creates the command that opens a configuration file.
        /// </summary>
        public ICommand GSM_loadUserConfig
        {
            get
            {
                if (_gsm_loadUserConfig == null)
                {
                    _gsm_loadUserConfig = new RelayCommand(param => this.GSM_LoadConfigFromFile());
                }
                return _gsm_loadUserConfig;
            }
        }

        /// <summary>
        /// Hides and disables the prefix controls, lets the user pick a .gsm file, then resets the
        /// fields and loads the file. Cancelling the dialog leaves the fields unchanged but keeps
        /// the prefix controls hidden.
        /// </summary>
        private void GSM_LoadConfigFromFile()
        {
            PrefixEnabled = false;
            PrefixVis = Visibility.Hidden;

            Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
            openFile.InitialDirectory = CommonResources.Instance.ConfFolder;
            openFile.DefaultExt = ".gsm";
            openFile.Filter = "Configuration file (*.gsm)|*.gsm|All files (*.*)|*.*";

            if (openFile.ShowDialog() == true)
            {
                // FieldsInit runs before loading, so any phone or email slot that the file skips
                // keeps whatever FieldsInit set instead of an older value.
                FieldsInit();
                GSM_LoadParametersFromFile(openFile.FileName);
            }
        }

        /// <summary>
        /// Reads an XML configuration and applies it to the screen. Phones are applied only when
        /// their number is non-empty and emails only when their address is non-empty, and the four
        /// schedule masks are always overwritten.
        /// </summary>
        private void GSM_LoadParametersFromFile(string File)
        {
            GSM_Configuration config = new GSM_Configuration();
            XmlSerializer serializer = new XmlSerializer(typeof(GSM_Configuration));
            try
            {
                // Opening the file is covered by the outer catch. Deserialization and the field
                // updates are covered by the inner catch, which also closes the reader.
                TextReader reader = new StreamReader(File);
                try
                {
                    // Read XML configuration file
                    config = (GSM_Configuration)serializer.Deserialize(reader);
                    // The reader is closed right after deserialization, so the field updates below
                    // do not keep the file open.
                    reader.Close(); 

                    // Load Phone1 if present
                    if ((config.Phone1.Number != null) && (config.Phone1.Number != ""))
                    {
                        // The phone's name, the shared area code and the number are set before
                        // Phone1_Confirm runs, which presumably takes the values just set.
                        Phone1_Name = config.Phone1.Name;
                        CommonResources.Instance.AreaCode1 = config.Phone1.Prefix;
                        Phone1_Number = config.Phone1.Number;
                        Phone1_Confirm();
                    }

                    // Load Phone#x if present
                    if ((config.Phone2.Number != null) && (config.Phone2.Number != ""))
                    {
                        Phone2_Name = config.Phone2.Name;
                        CommonResources.Instance.AreaCode2 = config.Phone2.Prefix;
                        Phone2_Number = config.Phone2.Number;
                        Phone2_Confirm();
                    }

                    // Load Phone#x if present
                    if ((config.Phone3.Number != null) && (config.Phone3.Number != ""))
                    {
                        Phone3_Name = config.Phone3.Name;
                        CommonResources.Instance.AreaCode3 = config.Phone3.Prefix;
                        Phone3_Number = config.Phone3.Number;
                        Phone3_Confirm();
                    }

                    // Load Phone#x if present
                    if ((config.Phone4.Number != null) && (config.Phone4.Number != ""))
                    {
                        Phone4_Name = config.Phone4.Name;
                        CommonResources.Instance.AreaCode4 = config.Phone4.Prefix;
                        Phone4_Number = config.Phone4.Number;
                        Phone4_Confirm();
                    }

                    // Load Phone#x if present
                    if ((config.Phone5.Number != null) && (config.Phone5.Number != ""))
                    {
                        Phone5_Name = config.Phone5.Name;
                        CommonResources.Instance.AreaCode5 = config.Phone5.Prefix;
                        Phone5_Number = config.Phone5.Number;
                        Phone5_Confirm();
                    }

                    // Load Email#1 if present
                    if ((config.Email1.Address != null) && (config.Email1.Address != ""))
                    {
                        // Emails follow the same pattern as the phones, keyed on a non-empty
                        // address instead of a number.
                        Email1_Name = config.Email1.Name;
                        Email1_Address = config.Email1.Address;
                        Email1_Confirm();
                    }

                    // Load Email#x if present
                    if ((config.Email2.Address != null) && (config.Email2.Address != ""))
                    {
                        Email2_Name = config.Email2.Name;
                        Email2_Address = config.Email2.Address;
                        Email2_Confirm();
                    }

                    // Load Email#x if present
                    if ((config.Email3.Address != null) && (config.Email3.Address != ""))
                    {
                        Email3_Name = config.Email3.Name;
                        Email3_Address = config.Email3.Address;
                        Email3_Confirm();
                    }

                    // Load Email#x if present
                    if ((config.Email4.Address != null) && (config.Email4.Address != ""))
                    {
                        Email4_Name = config.Email4.Name;
                        Email4_Address = config.Email4.Address;
                        Email4_Confirm();
                    }

                    // Load Email#x if present
                    if ((config.Email5.Address != null) && (config.Email5.Address != ""))
                    {
                        Email5_Name = config.Email5.Name;
                        Email5_Address = config.Email5.Address;
                        Email5_Confirm();
                    }

                    // Schedule masks are copied without the presence checks used for phones and
                    // emails, so a loaded file always replaces all four schedules.
                    Loc_SMS_DayOfWeek = config.SMS_Schedule.DayOfWeek;
                    Loc_SMS_DayOfMonth = config.SMS_Schedule.DayOfMonth;
                    Loc_SMS_Hour = config.SMS_Schedule.Hours;

                    Loc_EMAIL_DayOfWeek = config.EMAIL_Schedule.DayOfWeek;
                    Loc_EMAIL_DayOfMonth = config.EMAIL_Schedule.DayOfMonth;
                    Loc_EMAIL_Hour = config.EMAIL_Schedule.Hours;

                    Loc_ELOG_DayOfWeek = config.ELOG_Schedule.DayOfWeek;
                    Loc_ELOG_DayOfMonth = config.ELOG_Schedule.DayOfMonth;
                    Loc_ELOG_Hour = config.ELOG_Schedule.Hours;

                    Loc_FTP_DayOfWeek = config.FTP_Schedule.DayOfWeek;
                    Loc_FTP_DayOfMonth = config.FTP_Schedule.DayOfMonth;
                    // The FTP hour mask uses the same bit layout as the hour cells above, so bit
                    // 12 of config.FTP_Schedule.Hours corresponds to the hour-12 cell.
                    Loc_FTP_Hour = config.FTP_Schedule.Hours;

                    // These lines run only after every field has been applied. A failure partway
                    // through leaves the fields partly loaded and the previous file name in place.
                    OpenedFileName = File;
                    SaveFileEnabled = true;
                    SaveFileAsEnabled = true;
                    // White is assigned last, so it replaces any colour set while the fields were
                    // being loaded and marks the screen as matching the file.
                    FileNameBackground = Brushes.White;
                }
                catch (System.Exception ex)
                {
                    // Closes the reader, which stays open when an exception interrupts the try
                    // block before its own Close call.
                    reader.Close();
                    MessageBox.Show(ex.Message);
                }
            }
            catch (System.Exception ex)
            {
                // Reached when the file cannot be opened, for example when the path does not
                // exist.
                MessageBox.Show(ex.Message);
            }
        }


        #region COMM
        /// <summary>
        /// Sets up the periodic status poll. The refresh flag is cleared first, so no status reads
        /// happen until some other code sets CommResources.GSM_RefreshData.
        /// </summary>
        private void ConnectionRefreshTimerInit()
        {
            CommResources.GSM_RefreshData = false;
            // Each call adds another Tick handler, so calling this method twice would run the
            // status read twice per tick.
            ConnectionRefreshTimer.Tick += new EventHandler(ConnectionRefreshTimer_Tick);
            ConnectionRefreshTimer.Interval = new TimeSpan(0, 0, 10); // 00:00:10
            ConnectionRefreshTimer.Start();
        }

        /// <summary>
        /// Runs every ten seconds but only sends a status read while the shared refresh flag is
        /// true.
        /// </summary>
        private void ConnectionRefreshTimer_Tick(object sender, EventArgs e)
        {
            if (CommResources.GSM_RefreshData == true)
            {
                ReadGSMStatus();
            }
        }

        /// <summary>
        /// Builds a new read command on the connection's port for each poll. The command fills the
        /// shared DeviceMeasures.GSM_Status variable, and the result is handled in
        /// ReadGSMState_Completed.
        /// </summary>
        private void ReadGSMStatus()
        {
            ReadGSMTest ReadGSMState = new ReadGSMTest(this.Connection.portHandler);
            ReadGSMState.Variable = DeviceMeasures.GSM_Status;
            ReadGSMState.Completed += new CommandCompletedEventHandler(ReadGSMState_Completed);
            ReadGSMState.send();
        }

        /// <summary>
        /// On success, copies fields from the status array into CommResources, skipping index 0.
        /// Any error or non-success outcome only shows a message, and the previous values stay in
        /// place.
        /// </summary>
        void ReadGSMState_Completed(object sender, CommandCompletedEventArgs e)
        {
            if ((e.Error == null) && (e.Result.Outcome == CommandResultOutcomes.CommandSuccess))
            {
                if (DeviceMeasures.GSM_Status.Value.Count() != 0)
                {
                    // Example: a five-element status [s0, s1, s2, s3, s4] gives battery voltage
                    // s1, signal level s2, update request s3 and busy s4. With four elements,
                    // GSM_Busy keeps its previous value.
                    CommResources.GSM_BatteryVoltage = DeviceMeasures.GSM_Status.Value[1];
                    CommResources.GSM_SignalLevel = DeviceMeasures.GSM_Status.Value[2];
                    CommResources.GSM_UpdateParamsReq = DeviceMeasures.GSM_Status.Value[3]; // Requested flag is visible only when device is not busy. Otherwise it's read as zero.
                    if (DeviceMeasures.GSM_Status.Value.Count() == 5)   // If modem is not in sleep (long waiting time, not available)
                        CommResources.GSM_Busy = DeviceMeasures.GSM_Status.Value[4];                    
                }
            }
            else
                UserInterface.ShowSystemMSG("Error Reading GSM State");
        }

        /// <summary>
        /// The command is stored in a field instead of a local so that the completion handler can
        /// resend the same command on failure.
        /// </summary>
        private void ReadGSMmodemInfo()
        {
            ReadGSMModemInfo = new ReadGSMTest(this.Connection.portHandler);
            ReadGSMModemInfo.Variable = DeviceMeasures.GSM_ModemInfo;
            ReadGSMModemInfo.Completed += new CommandCompletedEventHandler(ReadGSMModemInfo_Completed);
            ReadGSMModemInfo.send();
        }

        /// <summary>
        /// Decodes the modem identity into CommResources and the bound display properties. The
        /// success path and the final failure path both start the data download timer when the data
        /// tab is disabled, and both enable clock updating.
        /// </summary>
        void ReadGSMModemInfo_Completed(object sender, CommandCompletedEventArgs e)
        {
            string[] modemfwstring;

            if ((e.Error == null) && (e.Result.Outcome == CommandResultOutcomes.CommandSuccess))
            {
                if (DeviceMeasures.GSM_ModemInfo.Value.Count() != 0)
                {
                    // GsmModemInfo.Decode receives a copy of the raw value bytes, and its decoded
                    // object is also kept in CommResources for other code.
                    CommResources.GSM_ModemInfo = GsmModemInfo.Decode(DeviceMeasures.GSM_ModemInfo.Value.ToArray());

                    GSM_ModemInfo_ModemPN = CommResources.GSM_ModemInfo.ModemPN; //PN
                    GSM_ModemInfo_ModemSN = CommResources.GSM_ModemInfo.ModemSN; //SN
                    GSM_ModemInfo_IMSI = CommResources.GSM_ModemInfo.IMSI;
                    GSM_ModemInfo_CCID = CommResources.GSM_ModemInfo.CCID;
                    GSM_ModemInfo_ModemFW = CommResources.GSM_ModemInfo.ModemFW;

                    // Check Modem FW string splitting
                    modemfwstring = GSM_ModemInfo_ModemFW.Split(' ');
                    // With five or more space-separated parts, the first part is dropped and parts
                    // 1 to 4 fill the firmware line and its three extra rows. Example: "p0 p1 p2
                    // p3 p4" gives ModemFW "p1", r1 "p2", r2 "p3", r3 "p4". With four or fewer
                    // parts, the whole string stays in ModemFW and the extended rows are not made
                    // visible here.
                    if (modemfwstring.Count() > 4)
                    {
                        GSM_ModemInfo_FwExtendedVis = Visibility.Visible;
                        GSM_ModemInfo_ModemFW = modemfwstring[1];
                        GSM_ModemInfo_ModemFW_r1 = modemfwstring[2];
                        GSM_ModemInfo_ModemFW_r2 = modemfwstring[3];
                        GSM_ModemInfo_ModemFW_r3 = modemfwstring[4];
                    }
                }
                // This runs even when the info array is empty, so a successful but empty reply
                // still starts the download.
                if (DataTabEnabled == false)
                {
                    DataDownloadTimer.Start();
                }
                UpdateClockEnabled = true;
            }
            else      // Error reading modem info
            {
                // Post-increment: the counter values 0 and 1 pass, so the command is resent twice,
                // for three attempts in all. The counter is not reset in this method.
                if ((ReadGSMModemInfoRetry++ < 2))      // Limit to 3 downloads
                {
                    ReadGSMModemInfo.send();
                }
                else
                {
                    // After the last retry, the flow continues exactly as on success and only adds
                    // an error message, so a missing modem info does not block data download.
                    if (DataTabEnabled == false)
                    {
                        DataDownloadTimer.Start();
                    }
                    UpdateClockEnabled = true;
                    UserInterface.ShowSystemMSG("Error Reading GSM Modem Info");
                }
            }
        }

        /// <summary>
        /// Modem part number shown on screen. The change notification is raised only when the
        /// string value actually differs.
        /// </summary>
        public string GSM_ModemInfo_ModemPN
        {
            get
            {
                return _gsm_ModemInfo_ModemPN;
            }
            set
            {
                if (_gsm_ModemInfo_ModemPN != value)
                {
                    _gsm_ModemInfo_ModemPN = value;
                    OnPropertyChanged("GSM_ModemInfo_ModemPN");
                }
            }
        }

        public string GSM_ModemInfo_ModemSN
        {
            get
            {
                return _gsm_ModemInfo_ModemSN;
            }
            set
            {
                if (_gsm_ModemInfo_ModemSN != value)
                {
                    _gsm_ModemInfo_ModemSN = value;
                    OnPropertyChanged("GSM_ModemInfo_ModemSN");
                }
            }
        }
        /// <summary>
        /// Holds the full firmware string, or only its second part when the string splits into five
        /// or more parts.
        /// </summary>
        public string GSM_ModemInfo_ModemFW
        {
            get
            {
                return _gsm_ModemInfo_ModemFW;
            }
            set
            {
                if (_gsm_ModemInfo_ModemFW != value)
                {
                    _gsm_ModemInfo_ModemFW = value;
                    OnPropertyChanged("GSM_ModemInfo_ModemFW");
                }
            }
        }

        /// <summary>
        /// First extra firmware row, filled from the third space-separated part of the firmware
        /// string.
        /// </summary>
        public string GSM_ModemInfo_ModemFW_r1
        {
            get
            {
                return _gsm_ModemInfo_ModemFW_r1;
            }
            set
            {
                if (_gsm_ModemInfo_ModemFW_r1 != value)
                {
                    _gsm_ModemInfo_ModemFW_r1 = value;
                    OnPropertyChanged("GSM_ModemInfo_ModemFW_r1");
                }
            }
        }

        #endregion
    }
}

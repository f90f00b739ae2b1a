/*
 * Keeps one static list of frame definitions, shared by all callers, and turns raw frames into
 * readable text. AddNewFrame fills the list and skips any entry whose ID is already present.
 * GetFrameDecoded compares byte index 2 of a frame with each entry's command, answer and error
 * codes, and takes the first match. For bundle reads and EEPROM reads or writes, it also reads
 * bytes 6 to 9 as a 32-bit id. It then looks that id up in the tables on Parameters.Instance to
 * add a name or a number.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using UniversalConnect.Memory;

namespace UniversalConnect.StdCommands
{
    public class CommandsInterpreter
    {

        /// <summary>
        /// Stays null until the property getter first runs.
        /// </summary>
        private static ObservableCollection<FrameDecoded> _commandFramesCollection;

        public static ObservableCollection<FrameDecoded> CommandFramesCollection
        {
            get {
                // Creating the list on first access means that both GetFrameDecoded and
                // AddNewFrame can loop over it without a null check. Setting it to null just makes
                // the next read create a fresh empty list.
                if (_commandFramesCollection == null) {
                    _commandFramesCollection = new ObservableCollection<FrameDecoded>();
                }
                return _commandFramesCollection;
            }
            set { 
                if (_commandFramesCollection != value) {
                    _commandFramesCollection = value;
                }
            }
        }

      
        /// <summary>
        /// The frame needs at least 3 bytes, and at least 10 when the match is ReadVarBundle,
        /// ReadEEPROM or WriteEEPROM; otherwise indexing throws. With no match, the result is an
        /// empty string.
        /// </summary>
        public static string GetFrameDecoded(byte[] _frame)
        {
            string _commandDescritpion = "";
            string _extraInfo = "";
            CommandsID _commandID = CommandsID.None;

            // The first entry with any matching code wins. Within an entry, the command code is
            // checked first, then the answer code, then Error1 to Error3.
            foreach (FrameDecoded _command in CommandFramesCollection) 
            {
                if (_frame[2] == _command.Command) {
                    _commandDescritpion = _command.CommandDescription;
                    _commandID = _command.ID;
                    break;
                }
                else if (_frame[2] == _command.Answer) {
                    _commandDescritpion = _command.AnswerDesrciption;
                    _commandID = _command.ID;
                    break;
                }
                else if (_frame[2] == _command.Error1) {
                    _commandDescritpion = _command.Error1Description;
                    break;
                }
                else if (_frame[2] == _command.Error2) {
                    _commandDescritpion = _command.Error2Description;
                    break;
                }
                else if (_frame[2] == _command.Error3) {
                    _commandDescritpion = _command.Error3Description;
                    break;
                }
            }

           switch (_commandID)
            {
                case CommandsID.ReadVarBundle:
                    {
                        // BitConverter uses the host's byte order. On a little-endian host, bytes
                        // 0x10,0x00,0x00,0x00 give id 16.
                        byte[] _valueInt = new byte[] { _frame[6], _frame[7], _frame[8], _frame[9] };
                        uint id = BitConverter.ToUInt32(_valueInt, 0);
                        // The EEPROM bundle table is searched before the RAM bundle table. When no
                        // value matches, FirstOrDefault returns the default pair, and its null Key
                        // moves the search on to the next fallback.
                        _extraInfo = Parameters.Instance.EEpromBudlesList.FirstOrDefault(x => x.Value == id).Key;
                        if (_extraInfo == null){
                            _extraInfo = Parameters.Instance.RamBudlesList.FirstOrDefault(x => x.Value == id).Key;
                        }
                        if (_extraInfo == null){
                            // The unnamed id is shown in hex, padded to at least four digits. For
                            // example, id 16 becomes " [0x0010]".
                            _extraInfo = " [0x" + id.ToString("X4") + "]\r\n";
                        }
                        else {
                            _extraInfo = " [" + _extraInfo + "]\r\n";
                        }
                        break;
                    }
                case CommandsID.ReadEEPROM:
                case CommandsID.WriteEEPROM:
                    {
                        byte[] _valueInt = new byte[] { _frame[6], _frame[7], _frame[8], _frame[9] };
                        uint id = BitConverter.ToUInt32(_valueInt, 0);

                        _extraInfo = Parameters.Instance.ParametersDescritionList.FirstOrDefault(x => x.Value == id).Key;
                        if (_extraInfo == null){
                           // Unlike bundles, an unnamed EEPROM id is shown in decimal. For
                           // example, id 16 becomes " [16]".
                           _extraInfo = " [" + id.ToString() + "]\r\n";
                        }
                        else
                        {
                            _extraInfo = " [" + _extraInfo + "]\r\n";
                        }
                        break;
                    }
            }

            // Only the three decoded IDs add a bracketed suffix ending in CRLF. All other frames
            // return just the description.
            return _commandDescritpion + _extraInfo;
        }

        /// <summary>
        /// Entries are de-duplicated by ID alone. A later entry with the same ID but different
        /// codes or texts is dropped without notice, so the first registration is kept.
        /// </summary>
        public static void AddNewFrame(FrameDecoded _newFrame)
        {
            foreach (FrameDecoded _command in CommandFramesCollection)
            {
                if (_command.ID == _newFrame.ID)
                {
                    return;
                }
            }
            CommandFramesCollection.Add(_newFrame);
        }


        /// <summary>
        /// One definition entry pairs each code byte with its text. An unset code byte stays 0, so
        /// it matches frames whose byte 2 is 0.
        /// </summary>
        public class FrameDecoded
        {
            public CommandsID ID { get; set; }
            public byte Command { get; set; }
            public string CommandDescription { get; set; }
            public byte Answer { get; set; }
            public string AnswerDesrciption { get; set; }
            public byte Error1 { get; set; }
            public string Error1Description { get; set; }
            public byte Error2 { get; set; }
            public string Error2Description { get; set; }
            public byte Error3 { get; set; }
            public string  Error3Description { get; set; }        
        }

        /// <summary>
        /// None is the default and means no extra decoding. Only ReadVarBundle, ReadEEPROM and
        /// WriteEEPROM trigger the id lookup in GetFrameDecoded.
        /// </summary>
        public enum CommandsID
        {
            None,
            Poke,
            GetDataLogLines,
            ReadVarBundle,
            BtBootloaderMode,
            CheckCertificationMode,
            CheckEepromJumper,
            DataLogErase,
            BtTargetReset,
            EnterSuspendMode,
            ErrorsReset,
            FileDelete,
            FileDownload,
            FirmwareDownload,
            FirmwareUpdate,
            ForceCloseBTConn,
            Get420mATestFlowLev,
            GetBslLogLines,
            GetEventLogLines,
            GetFileInfo,
            GetGSMStatus,
            GetLast10SpeedMeas,
            GetLogLines,
            GetTargetDateTime,
            GetTargetErrors,
            GetTargetInputs,
            GetTargetStatus,
            GetTestMode420mAStatus,
            GetVerificationModeStatus,
            GoToSleepMode,
            Operation,
            ReadBslConfigFlags,
            ReadEEPROM,
            ReadEEPROMpage,
            ReadGSMPar,
            ReadGSMTest,
            ReadRAM,
            ResetPowerInterruptInfo,
            Set420mATestFlowLev,
            SetDateTime,
            SetDisplay,
            SetIcoilTestMode,
            SetTargetOutputs,
            SetVerificationMode,
            TargetReset,
            TestMode420mA,
            WriteBslConfigFlags,
            WriteEEPROM,
            WriteEEPROMpage,
            EventLogErase,
            GetFVInfo,
            SetFVdacValue,
            GetFVadcValues,
            SensorTestFV,
            GetLogFastStart,
            GetLogFastStop,
            ResetCOMBoard,
            GetLogPagesInfo,
            SetFVSimulationValue,
            GetFVads1115Values,
            GetBTboardSN,
            SetBTboardSN,
            ResetSuspendCounter,
            WriteGSMPar,
            WriteGSMTest,
        }

    }
}

/*
 * Polls an MC608 device over Modbus and writes parameter blocks back to it, with every exchange
 * following the same pattern: MBCommands is configured with a register range on portHandler, a
 * completion handler is subscribed, and the send is started. Each handler ignores running
 * notifications, detaches itself on a final result, and then advances MBReadState, chains the next
 * write, or records the outcome in UpdateParamsRequest. The read side walks MBReadState from
 * StartModbusConnection through ReadInfo, ReadCalibration and ReadErrors to Run. Meanwhile
 * MBCommands_ReadRegistersCompleted tracks link health with a heartbeat icon and a
 * consecutive-failure counter. The write side is a chain of handlers in which each success starts
 * the next block and any failure marks the upload as failed. ModbusDataUpdated is the flag most
 * handlers raise when an exchange finishes.
 */
using System;
using System.Collections.Generic;
using MaterialDesignThemes.Wpf;
using CyvaLio.Modbus;
using CyvaLio.Modbus.Map;
using UniversalConnect.Memory;

namespace CyvaLio
{
    public partial class ConnectionManager : ObservableObject
    {
        // Order as the status converters list them; offline (0) is the idle link.
        public enum ConnectionStatus { offline, monitor, detect, ping, working, gsm_mode, oneshot, bt_connection, bt_reconnection, Bootloader, ModbusConnection, Closed }
        /// <summary>
        /// The handlers move through these phases in a fixed order. A successful shared read in
        /// StartModbusConnection moves to ReadInfo, and a successful info read moves to
        /// ReadCalibration. A calibration read of either outcome moves to ReadErrors, and an errors
        /// read of either outcome moves to Run. ReadRegisters is the phase set when the link is
        /// declared offline.
        /// </summary>
        public enum MBReadPhases { StartModbusConnection, ReadRegisters, ReadInfo, ReadCalibration, ReadErrors, Run }

        /// <summary>
        /// Rebuilds the board clock from the date and time registers, with seconds always zero. It
        /// then hands the clock to CommResources for the clock check and makes the date display
        /// visible.
        /// </summary>
        void UpdateDateTime() 
        {
            try
            {
                // The year register is added to 2000, so it holds years past 2000. An out-of-range
                // field such as month 0 or day 32 makes the DateTime constructor throw. The empty
                // catch then leaves BoardClock, DeviceDateTime and the visibility as they were.
                MC608_Device.BoardClock = new DateTime(Registri_CMD4.YearMem.Reg_value + 2000,
                                    (int)Registri_CMD4.MonthMem.Reg_value,
                                    (int)Registri_CMD4.DayMem.Reg_value,
                                    (int)Registri_CMD4.HourMem.Reg_value,
                                    (int)Registri_CMD4.MinuteMem.Reg_value, 0);
                CommResources.DeviceDateTime = MC608_Device.BoardClock;
                // DeviceDateTime is set before CheckDeviceClock is called, so the check sees the
                // value just read.
                CommResources.CheckDeviceClock();
                CommResources.DateTimeVisibility = System.Windows.Visibility.Visible;
            }
            catch
            {
                //eccezione per i valori che possono arrivare non aggiornati
            }
        }

        // HOLDING REGISTERS
        #region Read & Update Modbus Registers
        // Lettura Misure
        void ReadMeasures()
        {
            // When ModbusRunning is false nothing is sent and no handler is subscribed, so no
            // completion will follow for this read.
            if (ModbusRunning)
            {
                // Reads the range from Measure_m_s to ExpPression into MC608.Instance.Registers at
                // the user Modbus address. The result goes through the shared
                // MBCommands_ReadRegistersCompleted, so it feeds the same heartbeat and failure
                // counting as the other shared reads.
                MBCommands.ReadRegisters(portHandler,
                     MC608.Instance.Registers,
                     CommResources.UserMbAddress,
                     Registri_CMD4.Measure_m_s,
                     Registri_CMD4.ExpPression,
                     3, UniversalConnect.Modbus.Commands.SendMode.Normal);

                // The handler is attached after the request is configured and before
                // ReadRegistersSend, so a completion raised by the send already finds it
                // subscribed.
                MBCommands.ReadRegistersCompleted += MBCommands_ReadRegistersCompleted;
                MBCommands.ReadRegistersSend();
            }
        }

        // Lettura Registri di Sistema Condivisi da MC608 con altri GIAC
        void ReadRegisters()
        {
            if (ModbusRunning)
            {
                // Reads the block from Release_ModBus to ResetTotN through the shared handler,
                // which can move MBReadState out of StartModbusConnection on success.
                MBCommands.ReadRegisters(portHandler,
                     MC608.Instance.Registers,
                     CommResources.UserMbAddress,
                     Registri_CMD3_16.Release_ModBus,
                     Registri_CMD3_16.ResetTotN,
                     3, UniversalConnect.Modbus.Commands.SendMode.Normal);

                MBCommands.ReadRegistersCompleted += MBCommands_ReadRegistersCompleted;
                MBCommands.ReadRegistersSend();
            }
        }
        // Lettura Registri Proprietari MC-608
        void ReadInfo()
        {
            if (ModbusRunning)
            {
                // Reads the block from DLoggerPage to CALIBR_VOLTAGE. Unlike the shared reads, it
                // uses a dedicated handler that drives the phase sequence.
                MBCommands.ReadRegisters(portHandler,
                     MC608.Instance.Registers,
                     CommResources.UserMbAddress,
                     Registri_CMD3_16.DLoggerPage,
                     Registri_CMD3_16.CALIBR_VOLTAGE,
                     3, UniversalConnect.Modbus.Commands.SendMode.Normal);

                MBCommands.ReadRegistersCompleted += MBCommands_ReadInfoCompleted;
                MBCommands.ReadRegistersSend();
            }
        }
        // Read Info MC608 Proprietary Registers
        private void MBCommands_ReadInfoCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender is cast to Commands so that the result of its last read can be checked;
            // the cast relies on the event being raised by a Commands instance.
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            // Completion can be raised while the result is still running. Only a final result
            // (success or failed) detaches the handler, so a running notification leaves it
            // waiting for the real outcome.
            if (commandsSender.ReadRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                // Only a successful info read advances the sequence to ReadCalibration.
                MBReadState = MBReadPhases.ReadCalibration;
                ModbusDataUpdated = true;
                MBCommands.ReadRegistersCompleted -= MBCommands_ReadInfoCompleted;
            }
            else if (commandsSender.ReadRegisters_CommandResult.Result != UniversalConnect.Modbus.Protocol.ModbusTransferResult.running)
            {
                // On a failed read, MBReadState stays at ReadInfo, so this phase is not skipped.
                // ModbusDataUpdated is still raised, so the exchange counts as finished.
                ModbusDataUpdated = true;
                MBCommands.ReadRegistersCompleted -= MBCommands_ReadInfoCompleted;
            }
        }
        /// <summary>
        /// Reads the block from COIL_ON_1_WAIT to GSM_Enable with its own handler.
        /// </summary>
        void ReadCalibration()
        {
            if (ModbusRunning)
            {
                MBCommands.ReadRegisters(portHandler,
                     MC608.Instance.Registers,
                     CommResources.UserMbAddress,
                     Registri_CMD3_16.COIL_ON_1_WAIT,
                     Registri_CMD3_16.GSM_Enable,
                     3, UniversalConnect.Modbus.Commands.SendMode.Normal);

                MBCommands.ReadRegistersCompleted += MBCommands_ReadCalibrationCompleted;
                MBCommands.ReadRegistersSend();
            }
        }
        private void MBCommands_ReadCalibrationCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            // Success and failure take the same path here: both move the sequence to ReadErrors. A
            // calibration block that cannot be read therefore does not hold up the error read.
            if (commandsSender.ReadRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBReadState = MBReadPhases.ReadErrors;
                ModbusDataUpdated = true;
                MBCommands.ReadRegistersCompleted -= MBCommands_ReadCalibrationCompleted;
            }
            else if (commandsSender.ReadRegisters_CommandResult.Result != UniversalConnect.Modbus.Protocol.ModbusTransferResult.running)
            {
                MBReadState = MBReadPhases.ReadErrors;
                ModbusDataUpdated = true;
                MBCommands.ReadRegistersCompleted -= MBCommands_ReadCalibrationCompleted;
            }
        }
        void ReadErrors()
        {
            if (ModbusRunning)
            {
                // Start and end are both ErrorState, so this reads that one register.
                MBCommands.ReadRegisters(portHandler,
                     MC608.Instance.Registers,
                     CommResources.UserMbAddress,
                     Registri_CMD4.ErrorState,
                     Registri_CMD4.ErrorState,
                     3, UniversalConnect.Modbus.Commands.SendMode.Normal);

                MBCommands.ReadRegistersCompleted += MBCommands_ReadErrorsCompleted;
                MBCommands.ReadRegistersSend();
            }
        }
        void MBCommands_ReadErrorsCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            if (commandsSender.ReadRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                // Detaches before changing state, then moves to Run, which the shared read handler
                // treats as the steady phase.
                MBCommands.ReadRegistersCompleted -= MBCommands_ReadErrorsCompleted;
                MBReadState = MBReadPhases.Run;
                ModbusDataUpdated = true;
                // UpdateButtonEnabled is set only on this successful path. A failed error read
                // reaches Run without enabling it and without touching the error icon.
                UpdateButtonEnabled = true;
                // Visualizzazione Icona Errore in STATUS BAR
                if (MC608.GetErrorState != 0)
                    CommResources.ErrorPresenceVisibility = System.Windows.Visibility.Visible;
                else
                    CommResources.ErrorPresenceVisibility = System.Windows.Visibility.Collapsed;
                // reset timers errori
                ReadErrorTimer = 0;
                ReadErrorInterval = 10;
            }
            else if (commandsSender.ReadRegisters_CommandResult.Result != UniversalConnect.Modbus.Protocol.ModbusTransferResult.running)
            {
                ModbusDataUpdated = true;
                MBCommands.ReadRegistersCompleted -= MBCommands_ReadErrorsCompleted;
                // A failed error read still ends the sequence in Run and resets the same error
                // timer values as a success.
                MBReadState = MBReadPhases.Run;
                // reset timers errori
                ReadErrorTimer = 0;
                ReadErrorInterval = 10;
            }
        }
        // DATALOG
        private void MBCommands_ReadRegistersCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            // The handler detaches on any final result and stays attached while running. This
            // happens before anything else is evaluated, and the branches below act only on final
            // results.
            if (commandsSender.ReadRegisters_CommandResult.Result != UniversalConnect.Modbus.Protocol.ModbusTransferResult.running)
                MBCommands.ReadRegistersCompleted -= MBCommands_ReadRegistersCompleted;
            if (commandsSender.ReadRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                //Gestione Connessione: Errore Connessione Seriale Locale e connessione Modbus OK
                if (Status == ConnectionStatus.ping)
                {
                    // Only a link still in ping status gets the Connected message; any other
                    // status goes straight to ModbusConnection.
                    Message = "Connected";
                    ConnectionBarVisibility = System.Windows.Visibility.Hidden;
                }
                //---------------------------------------------------------------------------------------------
                Status = ConnectionStatus.ModbusConnection;

                UserInterface.ConnectState = UIElements.ConnInfo.Stop;
                // The counting and phase work below is skipped while ModbusDataUpdated is still
                // true from an earlier exchange. In that case the completion neither advances the
                // phase nor resets the error counter.
                if (!ModbusDataUpdated)
                {
                    // Alternates the icon on each counted success: Heart becomes HeartPulse, and
                    // HeartPulse, HeartFlash or HeartBroken become Heart. A broken link therefore
                    // shows a plain heart on its first good read. Other icon values are left
                    // unchanged.
                    switch (HeartBeat)
                    {
                        case PackIconKind.Heart: HeartBeat = PackIconKind.HeartPulse; break;
                        case PackIconKind.HeartBroken:
                        case PackIconKind.HeartFlash:
                        case PackIconKind.HeartPulse: HeartBeat = PackIconKind.Heart; break;
                    }
                    // A counted success clears the consecutive-failure count used by the failure
                    // branch below.
                    MBErrorCounter = 0;
                    // The first good shared read after a connection start moves to ReadInfo, which
                    // begins the ReadInfo, ReadCalibration, ReadErrors chain.
                    if (MBReadState == MBReadPhases.StartModbusConnection)
                    {
                        ModbusDataUpdated = true;
                        MBReadState = MBReadPhases.ReadInfo;
                    }
                    // In Run, each counted success raises the flag. In ReadInfo, ReadCalibration
                    // or ReadErrors it is not raised here, because those phases raise it in their
                    // own handlers.
                    if (MBReadState == MBReadPhases.Run)
                        ModbusDataUpdated = true;
                    // Restart requests one UI refresh and is then cleared, so later reads do not
                    // refresh again.
                    if (Restart)
                    {
                        UserInterface.RefreshData = true;
                        Restart = false;
                    }
                    // Copies the device's last log row into the UI as an unsigned value on every
                    // counted success.
                    UserInterface.LogLastRow_UI = (uint)MC608_Device.LogLastRow.Value;
                    DeviceParameters.RunningKey = UniversalConnect.Memory.Parameters.RunningKeys.Running;
                }
            }
            else if (commandsSender.ReadRegisters_CommandResult.Result != UniversalConnect.Modbus.Protocol.ModbusTransferResult.running)
            {
                if (!ModbusDataUpdated)
                {
                    // The postfix increment compares the count before adding one. Failures that
                    // see counts 0 to 9 just raise the flag, while the 11th failure in a row sees
                    // 10 and marks the link offline. Only a counted success resets the counter.
                    if (MBErrorCounter++ >= 10)
                    {
                        Status = ConnectionStatus.offline;
                        HeartBeat = PackIconKind.HeartBroken;
                        // Going offline shows a broken heart, sets the phase back to ReadRegisters
                        // and stops the working timer. ModbusDataUpdated is not raised on this
                        // path.
                        MBReadState = MBReadPhases.ReadRegisters;
                        MBWorkingTimerStop();
                    }
                    else
                        ModbusDataUpdated = true;
                }
            }
            // This runs on every completion, including running ones, so the connection bar is
            // collapsed as soon as the read layer reports back.
            ConnectionBarVisibility = System.Windows.Visibility.Collapsed;
        }
        // Lettura LastLog per MC-608GTX
        void ReadLastLog()
        {
            if (ModbusRunning)
            {
                // Reads the single Last_Row_Datalog register through the shared handler, so this
                // read also counts toward the heartbeat and failure tracking.
                MBCommands.ReadRegisters(portHandler,
                     MC608.Instance.Registers,
                     CommResources.UserMbAddress,
                     Registri_CMD4.Last_Row_Datalog,
                     Registri_CMD4.Last_Row_Datalog,
                     3, UniversalConnect.Modbus.Commands.SendMode.Normal);

                MBCommands.ReadRegistersCompleted += MBCommands_ReadRegistersCompleted;
                MBCommands.ReadRegistersSend();
            }
        }
        /// <summary>
        /// Returns true when there is nothing to download: in light mode, before the data manager
        /// is ready, or when the last row matches memLogLastRow. Returns false when it has just
        /// started a log download.
        /// </summary>
        private bool CheckDataLogUpdate()
        {
            if (CommResources.LightMode)
                return true;
            if (!DataManager.DataManagerReady)
                return true;
            if (MC608_Device.LogLastRow.Value != memLogLastRow)   // variazioni su LogLastRow ... downLoad
            {
                // The remembered row is updated before the download starts. A failed download is
                // therefore not retried unless the device's last row changes again.
                memLogLastRow = (uint)MC608_Device.LogLastRow.Value;
                if (firstData)   // first data active when connected only
                {
                    // On the first change after connecting, the last ten rows are fetched. With
                    // LogLastRow 25, the download starts at 15 for 10 rows, ending at 24. With
                    // LogLastRow 4, it starts at 0 for all 4 rows, and the byte cast holds because
                    // the value is below 10. Later changes fetch one row starting at LogLastRow -
                    // 1, the same last row the ten-row window ends on.
                    if (MC608_Device.LogLastRow.Value >= 10)
                        DownloadMBLog((uint)MC608_Device.LogLastRow.Value - 10, 10);
                    else
                        DownloadMBLog(0, (byte)MC608_Device.LogLastRow.Value);      // ... when not enough row yet...
                    firstData = false;
                }
                else DownloadMBLog((uint)MC608_Device.LogLastRow.Value - 1, 1);		// ... when connected with a GTX device ...
                return false;
            }
            return true;
        }
        // download rows
        public void DownloadMBLog(UInt32 _start, Byte _rownumber)
        {
            // The long timeout stays in effect until MBCommands_ReadDataLogCompleted restores the
            // default on a final result.
            portHandler.ReadTimeout = portHandler.PortLongTimeout;
            // Packs firmware version and revision into one number for ReadDataLog; version 3 with
            // revision 12 gives 312. A revision of 100 or more would run into the version digits.
            int ver = MC608_Device.FwVersion.Value * 100 + MC608_Device.FwRevision.Value;
            MBCommands.ReadDataLog(portHandler, ver, _start, _rownumber, 3);
            MBCommands.ReadDataLogCompleted += MBCommands_ReadDataLogCompleted;
            MBCommands.ReadDataLogSend();
        }

        private void MBCommands_ReadDataLogCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            if (commandsSender.ReadDataLog_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.ReadDataLogCompleted -= MBCommands_ReadDataLogCompleted;
                // Appends the rows decoded by the protocol singleton to the device's record list.
                // Rows are added, not replaced, so the list grows with each download.
                MC608_Device.DataRecordsMB.AddRange(UniversalConnect.Modbus.Protocol.Instance.Rows);
                MC608_Device.DataLogUpdated = true;       // AGGIORNA LE RIGHE NELLA VIEW
                // Both final outcomes restore the default timeout and raise ModbusDataUpdated; a
                // failure adds no rows.
                portHandler.ReadTimeout = portHandler.PortDefaultTimeout;
                ModbusDataUpdated = true;
            }
            else if (commandsSender.ReadDataLog_CommandResult.Result != UniversalConnect.Modbus.Protocol.ModbusTransferResult.running)
            {
                portHandler.ReadTimeout = portHandler.PortDefaultTimeout;
                ModbusDataUpdated = true;
                MBCommands.ReadDataLogCompleted -= MBCommands_ReadDataLogCompleted;
            }
        }
        // -----------------------------------------------
        // Update HOLDING REGISTERS
        #region Update Modbus Registri

        void UpdateRegisters()
        {
            if (ModbusRunning)
            {
                // First write of the parameter upload, covering RS485_BaudRate to Tubo_Vuoto. Its
                // success starts the full scale and alarm block, then the log interval, so the
                // blocks always go in that order.
                MBCommands.WriteRegisters(portHandler,
                     MC608.Instance.Registers,
                     CommResources.UserMbAddress,
                     Registri_CMD3_16.RS485_BaudRate,
                     Registri_CMD3_16.Tubo_Vuoto,
                     30, UniversalConnect.Modbus.Commands.SendMode.Normal);

                MBCommands.WriteRegistersCompleted += MBCommands_WriteRegistersCompleted;
                MBCommands.WriteRegistersSend();
            }
        }
        void UpdateFullScaleAndAlarmRegisters()
        {
            if (ModbusRunning)
            {
                // Writes FullScale_m3 through LOW_FLOW_ALARM; this second step is started only
                // from MBCommands_WriteRegistersCompleted.
                MBCommands.WriteRegisters(portHandler,
                     MC608.Instance.Registers,
                     CommResources.UserMbAddress,
                     Registri_CMD3_16.FullScale_m3,
                     Registri_CMD3_16.LOW_FLOW_ALARM,
                     30, UniversalConnect.Modbus.Commands.SendMode.Normal);

                MBCommands.WriteRegistersCompleted += MBCommands_FullScaleAndAlarmRegistersWritten;
                MBCommands.WriteRegistersSend();
            }
        }

        private void MBCommands_FullScaleAndAlarmRegistersWritten(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            // Write handlers advance on success and abort only on failed. A running result leaves
            // the handler attached and the sequence waiting.
            if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                // Detaching before calling the next step matters because that step subscribes its
                // own handler to the same WriteRegistersCompleted event. If left attached, this
                // handler would also react to the next write's results.
                MBCommands.WriteRegistersCompleted -= MBCommands_FullScaleAndAlarmRegistersWritten;
                UpdateInfoRegisters();
            }
            else if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                // Each failure branch in the write chain requests a UI refresh, sets
                // UploadStatus.Fail and restarts the working timer, so the upload ends at
                // whichever step failed.
                UserInterface.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_FullScaleAndAlarmRegistersWritten;
                UpdateParamsRequest = UploadStatus.Fail;
                MBWorkingTimerStart();
            }
        }

        private void UpdateInfoRegisters()
        {
            if (ModbusRunning)
            {
                // Writes only the LogInterval register, the last step of the ordinary upload.
                MBCommands.WriteRegisters(portHandler,
                     MC608.Instance.Registers,
                     CommResources.UserMbAddress,
                     Registri_CMD3_16.LogInterval,
                     Registri_CMD3_16.LogInterval,
                     30, UniversalConnect.Modbus.Commands.SendMode.Normal);

                MBCommands.WriteRegistersCompleted += MBCommands_UpdateInfoRegistersCompleted;
                MBCommands.WriteRegistersSend();
            }
        }
        private void MBCommands_UpdateInfoRegistersCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateInfoRegistersCompleted;
                // A BackupRestore upload goes on to FactoryWriteEbnable and the blocks after it.
                // Any other request ends here as Success, setting CheckPulseState and restarting
                // the working timer.
                if (UpdateParamsRequest == UploadStatus.BackupRestore)
                    FactoryWriteEbnable();
                else
                {
                    UserInterface.RefreshData = true;
                    UpdateParamsRequest = UploadStatus.Success;
                    UserInterface.CheckPulseState = true;
                    MBWorkingTimerStart();
                }
            }
            else if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                UserInterface.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateInfoRegistersCompleted;
                UpdateParamsRequest = UploadStatus.Fail;
                MBWorkingTimerStart();
            }
        }
        private void MBCommands_WriteRegistersCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.WriteRegistersCompleted -= MBCommands_WriteRegistersCompleted;
                UpdateFullScaleAndAlarmRegisters();
            }
            else if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                UserInterface.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_WriteRegistersCompleted;
                UpdateParamsRequest = UploadStatus.Fail;
                MBWorkingTimerStart();
            }
        }
        /// <summary>
        /// Sends a single SendFunction request whose success is required before any factory block
        /// in this chain is written.
        /// </summary>
        void FactoryWriteEbnable()
        {
            ushort[] data = { 0xD685 };                 // Sblocco

            MBCommands.SendFunction(portHandler, CommResources.UserMbAddress, 0x0682, data, 3,
                UniversalConnect.Modbus.Commands.SendMode.Normal);
            MBCommands.SendFunctionCompleted += FactoryWriteEbnableCompleted;
            MBCommands.SendFunctionSend();
        }

        private void FactoryWriteEbnableCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            {
                var commandsSender = (UniversalConnect.Modbus.Commands)sender;

                if (commandsSender.SendFunction_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
                {
                    MBCommands.SendFunctionCompleted -= FactoryWriteEbnableCompleted;
                    // With a FactoryRequest, the save mode picks the first block: Converter and
                    // Recovery start at the converter block, Ecls at UpdateGSM, Sensor at
                    // UpdateSensor and DataCalib at UpdateDataCalib. Any other request, such as
                    // BackupRestore arriving from the log interval step, writes the KA block
                    // first.
                    if (UpdateParamsRequest == UploadStatus.FactoryRequest)
                        switch (FactorySaveMode)
                        {
                            case FactorySaveModes.Converter: UpdateConverter(); break;
                            case FactorySaveModes.Ecls: UpdateGSM(); break;
                            case FactorySaveModes.Sensor: UpdateSensor(); break;
                            case FactorySaveModes.Recovery: UpdateConverter(); break;
                            case FactorySaveModes.DataCalib: UpdateDataCalib(); break;
                        }
                    else
                        UpdateKA();
                }
                else if (commandsSender.SendFunction_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
                {
                    UserInterface.RefreshData = true;
                    MBCommands.SendFunctionCompleted -= FactoryWriteEbnableCompleted;
                    UpdateParamsRequest = UploadStatus.Fail;
                    MBWorkingTimerStart();
                }
            }
        }
        /// <summary>
        /// Writes ManualOffset through KA6_soglia with its own completion handler.
        /// </summary>
        void UpdateKA()
        {
            MBCommands.WriteRegisters(portHandler,
                MC608.Instance.Registers,
                CommResources.UserMbAddress,
                Registri_CMD3_16.ManualOffset,
                Registri_CMD3_16.KA6_soglia,
                30, UniversalConnect.Modbus.Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += MBCommands_UpdateKACompleted;
            MBCommands.WriteRegistersSend();
        }

        private void MBCommands_UpdateKACompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateKACompleted;
                // After the KA block, a FactoryRequest continues only for Sensor and Recovery,
                // which write the insertion register next. Converter, Ecls and DataCalib end this
                // handler with no further write and without changing UpdateParamsRequest. A
                // non-factory request continues with the converter block.
                if (UpdateParamsRequest == UploadStatus.FactoryRequest)
                    switch (FactorySaveMode)
                    {
                        case FactorySaveModes.Converter: break;
                        case FactorySaveModes.Ecls: break;
                        case FactorySaveModes.Sensor: UpdateInsertion(); break;   // per ECLS viene aggionato COUnter tutto 6 byte dall'update GSM
                        case FactorySaveModes.Recovery: UpdateInsertion(); break;   // per ECLS viene aggionato COUnter tutto 6 byte dall'update GSM
                        case FactorySaveModes.DataCalib: break;
                    }
                else
                    UpdateConverter();
            }
            else if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                UserInterface.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateKACompleted;
                UpdateParamsRequest = UploadStatus.Fail;
                MBWorkingTimerStart();
            }
        }
        /// <summary>
        /// Writes the single Inserzione register; its handler ends the chain either way.
        /// </summary>
        void UpdateInsertion()
        {
            MBCommands.WriteRegisters(portHandler,
             MC608.Instance.Registers,
             CommResources.UserMbAddress,
             Registri_CMD3_16.Inserzione,
             Registri_CMD3_16.Inserzione,
             3, UniversalConnect.Modbus.Commands.SendMode.Normal);

            MBCommands.WriteRegistersCompleted += MBCommands_UpdateInsertionCompleted;
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdateInsertionCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                // Both outcomes set SensorEnabled and restart the working timer; only
                // UpdateParamsRequest differs, being Success or Fail.
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateInsertionCompleted;
                UpdateParamsRequest = UploadStatus.Success;
                CommResources.SensorEnabled = true;
                MBWorkingTimerStart();
            }
            else if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateInsertionCompleted;
                UpdateParamsRequest = UploadStatus.Fail;
                CommResources.SensorEnabled = true;
                MBWorkingTimerStart();
            }
        }

        /// <summary>
        /// Writes Convertitore through Serial_convert with its own completion handler.
        /// </summary>
        void UpdateConverter()
        {
            MBCommands.WriteRegisters(portHandler,
                   MC608.Instance.Registers,
                   CommResources.UserMbAddress,
                   Registri_CMD3_16.Convertitore,
                   Registri_CMD3_16.Serial_convert,
                   10, UniversalConnect.Modbus.Commands.SendMode.Normal);

            MBCommands.WriteRegistersCompleted += MBCommands_UpdateConverterCompleted;
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdateConverterCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateConverterCompleted;
                // A FactoryRequest continues with the power mode block for Converter and Recovery,
                // and stops for DataCalib or any mode not listed. Other requests go on to
                // UpdateSensor.
                if (UpdateParamsRequest == UploadStatus.FactoryRequest)
                    switch (FactorySaveMode)
                    {
                        case FactorySaveModes.Converter: UpdatepowerMode(); break;
                        case FactorySaveModes.Recovery: UpdatepowerMode(); break;
                        case FactorySaveModes.DataCalib: break;
                    }
                else
                    UpdateSensor();
                // FactoryWriteEnabled is set after the next step has been started, on every
                // successful converter write, whichever branch was taken.
                CommResources.FactoryWriteEnabled = true;
            }
            else if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                UserInterface.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateConverterCompleted;
                UpdateParamsRequest = UploadStatus.Fail;
                MBWorkingTimerStart();
            }
        }
        /// <summary>
        /// Writes power_mode through Tubo_Vuoto; this range ends at the same register as the first
        /// ordinary upload block.
        /// </summary>
        void UpdatepowerMode()
        {
            MBCommands.WriteRegisters(portHandler,
                   MC608.Instance.Registers,
                   CommResources.UserMbAddress,
                   Registri_CMD3_16.power_mode,
                   Registri_CMD3_16.Tubo_Vuoto,
                   3, UniversalConnect.Modbus.Commands.SendMode.Normal);

            MBCommands.WriteRegistersCompleted += MBCommands_UpdatepowerModeCompleted;
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdatepowerModeCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdatepowerModeCompleted;
                // Success continues with the Ricaricabile_EN register and then UpdateICoil. The
                // Converter and Recovery factory paths therefore run converter, power mode,
                // Ricaricabile_EN and UpdateICoil in that order.
                UpdateRicaricabileEN();
            }
            else if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdatepowerModeCompleted;
                UpdateParamsRequest = UploadStatus.Fail;
                MBWorkingTimerStart();
            }
        }
        /// <summary>
        /// Writes only the Ricaricabile_EN register, reached from a successful power mode write.
        /// </summary>
        void UpdateRicaricabileEN()
        {
            MBCommands.WriteRegisters(portHandler,
                 MC608.Instance.Registers,
                 CommResources.UserMbAddress,
                 Registri_CMD3_16.Ricaricabile_EN,
                 Registri_CMD3_16.Ricaricabile_EN,
                 3, UniversalConnect.Modbus.Commands.SendMode.Normal);

            MBCommands.WriteRegistersCompleted += MBCommands_UpdateRicaricabileECompleted;
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdateRicaricabileECompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var commandsSender = (UniversalConnect.Modbus.Commands)sender;
            if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateRicaricabileECompleted;
                UpdateICoil();
            }
            else if (commandsSender.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateRicaricabileECompleted;
                UpdateParamsRequest = UploadStatus.Fail;
                MBWorkingTimerStart();
            }
        }
        #endregion
        #endregion
    }
}

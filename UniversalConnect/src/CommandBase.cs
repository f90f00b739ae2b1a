using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using UniversalConnect.CommunicationFrames;
using UniversalConnect.Utility;

namespace UniversalConnect
{
    /// <summary>
    /// Provides a common structure for handling events relating to the execution of commands. Command results and timings are defined in the
    /// CommandResult class. Ini mplementations, the created class mainly has to handle the sending or receiving of a command on its own worker thread - if possible.
    /// </summary>
    /// <example>
    /// For example: To send a command to the device, you have to implement the createCommandFrame function of the command base class.
    /// </example>
    /// <see cref="CommunicationFrames.ICommunicationFrame"/> 
    /// <seealso cref="CommandResult"/>
    public class CommandResult
    {
        private CommandResultOutcomes _outcome;
        private string _msg;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandResult"/> class.
        /// </summary>
        /// <param name="outcome">command execution outcome. Default: CommandSuccess</param>
        public CommandResult(CommandResultOutcomes outcome = CommandResultOutcomes.CommandSuccess)
        {
            _outcome = outcome;
            // Message defaults to the outcome's enum name, so a result built without text still
            // carries a readable message.
            _msg = _outcome.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandResult"/> class.
        /// </summary>
        /// <param name="outcome">command execution outcome.</param>
        /// <param name="message">result message.</param>
        public CommandResult(CommandResultOutcomes outcome, string message)
        {
            _outcome = outcome;
            _msg = message;
        }

        /// <summary>
        /// Gets or sets the outcome of the command execution.
        /// </summary>
        /// <value><b>other</b>. If the outcome is different to CommandSuccess, must inform the cause of the failure inside the overridden Message property.</value>
        public CommandResultOutcomes Outcome
        {
            get { return _outcome; }
            set { _outcome = value; }
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>string message from workers thread. Default: Command result (OutCome string) if not overridden.</value>
        public string Message
        {
            get { return _msg; }
            set { _msg = value; }
        }
    } 

    /// <summary>
    /// Provides data for the <see cref="Command.Completed"/> event.
    /// </summary>
    public class CommandCompletedEventArgs : System.ComponentModel.RunWorkerCompletedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="result">command result</param>
        /// <param name="error">exception (if thrown)</param>
        /// <param name="cancelled">canceled by user?</param>
        public CommandCompletedEventArgs(object result, Exception error, bool cancelled) : base(result, error, cancelled) 
        {

        }

        /// <summary>
        /// The command's result (like the base Result, it throws when Error is set or cancelled).
        /// </summary>
        public new CommandResult Result => base.Result as CommandResult;
    }

    /// <summary>
    /// Base class for describing commands issued to the microflow device.
    /// </summary>
    /// <remarks>
    /// This class provides the interface for background processes, and handles the send and receive process between the Host pc and the
    /// flow device itself. Each command has its own unique Command-Frame with a checksum (CRC16) at the end, providing a reliable data transfer
    /// even with noisy channels. Custom implemetations have to:
    ///     - Provide a communication frame with all data to be sent
    ///     - Handle the incoming data on their own
    /// </remarks>
    /// <example>
    /// Using CustomCommand as an example, we want to preload the data we want to send, send the packet of data, wait for an ack then receive the result:
    /// <code>
    /// namespace MicroFlow
    /// {
    ///     public class CustomCommand : Command
    ///     {
    ///         private List<byte> _packetToSend;  // Whatever we need to preload
    /// 
    ///         public CustomCommand(string portName) : base(portName)
    ///         {
    ///             _packetToSend = new List<byte>() {0x02, 0x03, 0x04, 0x22, 0x33, 0x44}; //Example cmd for RAM peek
    ///         }
    ///         
    ///         protected override void go(CommandWorker worker, DoWorkEventArgs e)
    ///         {
    ///             reset();
    ///             error = null;
    /// 
    ///             //send our data in the form of a command frame (frameCode = 0x1111) first
    ///             CommandFrame<_packetToSend> cf = new CommandFrame<_packetToSend>(0x1111);
    ///             cf.send();
    /// 
    ///             //wait for the ack if there's one. Check complexity of the Sync state machine - normally a timeout function will be enough
    ///             SyncStateMachine state = new SyncStateMachine();
    ///             while (state.getState() < SyncState.WaitingForCommandByte)
    ///             {
    ///                 state.receiveData();    // <- no timeout implemented!
    ///             }
    /// 
    ///             if (state.getState() != SyncState.ReceivedCommandByte)
    ///                 return;
    /// 
    ///             //receive our answer
    ///             byte[] receiveBuff = new byte[8];
    /// 
    ///             transfer.receiveData(receiveBuff, state);    
    /// 
    ///             if (!state.isCrcOK())
    ///             {
    ///                 //handle errors
    ///             }
    /// 
    ///             //convert received data into requested format
    ///             BitConverter.ToUint64(receiveBuff); //...
    /// 
    ///             // Return a new command result
    ///             e.Result = new CommandResult(CommandResultOutcomes.OperationSucceeded, "My custom command has run with result " + <your result here>);
    ///         }
    ///     }
    /// }
    /// </code>
    /// As with completed and progress events, the e.Result must be set to either a CommandResult, or an IList<CommandResult>.
    /// </example>
     
    public abstract class Command
    {
        /// <summary>
        /// add Data to be sent
        /// </summary>
        public List<byte>  sendedBytes;
        private commPortHandler portHandler;
        private BackgroundWorker worker;
        private Exception error;
        /// <summary>
        /// Called once before sending and again after every completed frame; returning null ends
        /// the send loop in go.
        /// </summary>
        protected abstract ICommunicationFrame getCommandFrame();
        /// <summary>
        /// Return value is stored in e.Result; any outcome other than CommandSuccess stops the
        /// retry loop and the frame sequence.
        /// </summary>
        protected abstract CommandResult receiveAnswer(dataReceiver receiver);
        /// <summary>
        /// Called from the constructor before the worker and sendedBytes exist, and again at the
        /// start of every run, so overrides must not rely on those fields.
        /// </summary>
        protected abstract void reset();

        public event CommandCompletedEventHandler Completed;
        public event ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// When false, go only collects the first frame's bytes into sendedBytes and returns
        /// without opening the port.
        /// </summary>
        public bool useSerialCom = true; 

        protected Command()
            : base()
        {
            // reset runs before any field of this class is assigned, so an override sees worker
            // and sendedBytes still null.
            reset();

            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_Completed);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            sendedBytes = new List<byte>();

        }

        protected Command(string portName, Int32 baudrate)
            : this()
        {
            setPortHandler(portName, baudrate);
        }

        protected Command(commPortHandler handler)
            : this()
        {
            setPortHandler(handler);
        }

        /// <summary>
        /// Sets the port handler used by the command.
        /// </summary>
     
        public void setPortHandler(commPortHandler handler)
        {
            portHandler = handler;
        }

        public void setPortHandler(string portName, int baudrate)
        {
            // Keeps the existing handler when the port name matches, so a different baudrate for
            // the same port is ignored.
            if ((portHandler != null) && (portHandler.PortName == portName))
            {
                return;
            }

            portHandler = new commPortHandler(portName, baudrate);

            // At 115200 baud the port uses RTS/CTS hardware handshake; every other rate runs
            // without handshake.
            if (baudrate == 115200)
            {
                portHandler.HandShake = Handshake.RequestToSend;
            }
            else
            {
                portHandler.HandShake = Handshake.None;
            }
            // Restores the default of 10 retries, since go lowers Retry to 1 for 115200-baud
            // transfers.
            portHandler.Retry = portHandler.DefaultRetry;
        }

        /// <summary>
        /// The first frame the command will send.
        /// </summary>
        public ICommunicationFrame GetCommandFrame()
        {
            return getCommandFrame();
        }

        /// <summary>
        /// Gets the port handler.
        /// </summary>
        /// <value>The port handler.</value>

        public commPortHandler PortHandler
        {
            get
            {
                return portHandler;
            }
        }


        /// <summary>
        /// Sends the command to the bytestream.
        /// </summary>
        /// <remarks>This function simply runs the background worker's RunAsync() method. If your command requires 
        /// additional data, (i.e. basic filename), you should set the property - myCommand.FileName = "test.txt"
        /// before calling send, to pass the data to the worker.
        /// </remarks>
        public void send()
        {
            try
            {
                // RunWorkerAsync throws when the worker is already busy; that exception is
                // swallowed, so a second send during a run is silently dropped.
                worker.RunWorkerAsync();
            }
            catch { }
        }

        /// <summary>
        /// Cancels the current command.
        /// </summary>
        public void cancel()
        {
            // Only sets CancellationPending; go checks it before each retry, so a read already in
            // progress still finishes or times out.
            worker.CancelAsync();
        }

        /// <summary>
        /// Gets or sets the read timeout of the port for the given command.
        /// </summary>
        protected int PortReadTimeoutMs
        {
            get
            {
                if (portHandler != null)
                    return portHandler.ReadTimeout;
                throw new NullReferenceException("Porthandler property is not initialized.");
            }
            set
            {
                if (portHandler != null)
                    portHandler.ReadTimeout = value;
                else
                    throw new NullReferenceException("Porthandler property is not initialized.");
            }
        }

        protected int PortDefaultTimeout
        {
            get
            {
                return portHandler.PortDefaultTimeout;
            }
        }

        protected int PortLongTimeout
        {
            get
            {
                return portHandler.PortLongTimeout;
            }
        }

        protected int PortNoTimeout
        {
            get
            {
                // -1 is SerialPort.InfiniteTimeout, making reads wait without limit.
                return -1;
            }
        }

        protected bool PortBTConnected
        {
            get
            {
                return portHandler.BT_Connected;
            }
        }

        /// <summary>
        /// Runs on the worker thread. Any exception is stored in error rather than rethrown, so
        /// Completed receives it through the error field, not e.Error, and the port is always
        /// closed afterwards.
        /// </summary>
        private void go(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                reset();
                error = null;
                sendedBytes.Clear();

                //send our data in the form of a command frame first
                ICommunicationFrame frame = getCommandFrame();

                // First pass only records the frame bytes into sendedBytes; nothing reaches the
                // port here.
                frame.send(new dataSender(sendDataBytes));

                // Returns before opening the port, and e.Result stays null in this case.
                if (!useSerialCom) return;
                try
                {
                    if (portHandler.open())
                    {
                        // Set monitoring message mode on
                        PortMonitor.MonitorModeDll = PortMonitor.MonitorModes.Protocol;

                        //while we have a command left to send
                        while (frame != null)
                        {
                            // At 115200 baud the frame is written once per frame and Retry is
                            // forced to 1, so no resend happens at that rate.
                            if (portHandler.PortBaudrate == 115200)
                            {
                                frame.send(new dataSender(portHandler.sendData));
                                portHandler.Retry = 1;
                            }

                            //resend if retries failed (and no exception was thrown)
                            uint i = portHandler.Retry;
                            while (i > 0)
                            {
                                // Cancellation is only honoured between attempts; the break leaves
                                // e.Result from the previous attempt, if any.
                                if (worker.CancellationPending)
                                {
                                    e.Cancel = true;
                                    break;
                                }

                                // Below 115200 baud the frame is resent on every attempt,
                                // including retries after a timeout.
                                if (portHandler.PortBaudrate != 115200)
                                {
                                    frame.send(new dataSender(portHandler.sendData));
                                }

                                try
                                {
                                    CommandResult result = receiveAnswer(new dataReceiver(portHandler.receiveData));
                                    e.Result = result;
                                    i--;    //make sure we leave this loop when there's no retry, but a command could successfully send until timeout
                                    if (result.Outcome != CommandResultOutcomes.CommandSuccess)
                                    {
                                        //Yield some sort of progress indication on a failed command, expect the caller's ProgressChanged callback to sort it out.
                                        worker.ReportProgress(progress, progressString);
                                        break;
                                    }
                                    // An answer ends the attempts: only a timeout is retried.
                                    break;
                                }
                                catch (TimeoutException ex)
                                {
                                    //we failed in time, we may retry...
                                    if (--i == 0)
                                        throw ex;   //..but we reached the retry limit!
                                }
                                catch (Exception ex)
                                {
                                    throw ex;
                                }
                            }

                            //cancel work if failed or canceled
                            if (e.Cancel || ((e.Result as CommandResult).Outcome != CommandResultOutcomes.CommandSuccess))
                            {
                                break;
                            }

                            //setup the next frame
                            frame = getCommandFrame();
                        }
                    }
                    else
                    {
                        // problem opening port
                        CommandResult result = new CommandResult(CommandResultOutcomes.CommandSuccess);
                        result.Outcome = CommandResultOutcomes.CommunicationFails;
                        result.Message = "COM Port error";
                        e.Result = result;
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                // Runs even on failure or early return; null check covers commands that never
                // received a port handler.
                if(portHandler != null) portHandler.close();
            }
        }


        /// <summary>
        /// to send data
        /// </summary>
        /// <param name="outBuff"></param>

        protected void sendDataBytes(List<byte> outBuff)
        {
            // Collects the frames of this run's first send pass; go clears it at each start.
            sendedBytes.AddRange(outBuff);
        }

        protected virtual int progress
        {
            get { return 100; }
        }

        protected virtual string progressString
        {
            get { return null; }
        }


        private void worker_Completed(Object sender, RunWorkerCompletedEventArgs e)
        {
            if (Completed != null)
            {
                CommandCompletedEventArgs cEvtArgs;

                // Priority: an unhandled worker exception wins, then cancellation (result
                // dropped), otherwise the result goes out with any error captured in go.
                if (e.Error != null)   // unintended exception, separate exception and OperationOutcome.CommandFail result
                    cEvtArgs = new CommandCompletedEventArgs(null, e.Error, e.Cancelled);
                else if (e.Cancelled)
                    cEvtArgs = new CommandCompletedEventArgs(null, error, e.Cancelled);
                else
                    cEvtArgs = new CommandCompletedEventArgs(e.Result, error, e.Cancelled);

                Completed(this, cEvtArgs);               
            }
        }

        private void worker_DoWork(Object sender, DoWorkEventArgs e)
        {
            go(worker, e);
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that called send when that thread has a
        /// synchronization context, such as the WPF dispatcher.
        /// </summary>
        private void worker_ProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
            }
        }
    }
}

using System;
using System.Linq;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    /// <summary>
    /// Sets the device's sleep mode. It sends one frame of type 0xAB carrying the status and
    /// expects 0xAC back; 0xAD means the device rejected the command.
    /// </summary>
    public class GoToSleepMode : StdCommand
    {
        /// <summary>
        /// Enable or Disable the Goto sleep mode
        /// </summary>
        public enum status
        {
            /// <summary>
            /// Disabled
            /// </summary>
            Disabled,
            /// <summary>
            /// Enabled
            /// </summary>
            Enabled
        }

        /// <summary>
        /// Defaults to Disabled (0) until Status is set, so a command sent without setting it asks
        /// for sleep off.
        /// </summary>
        status _status;

        const byte commandFrameType = 0xAB;

        const byte answerFrameType = 0xAC;

        const byte errorFrameType = 0xAD;

        bool completed; //to force the variable to be sent only once


        /// <summary>
        /// Default Constructor
        /// </summary>
        public GoToSleepMode() {
            // Every constructor calls AddNewFrame, so each new instance registers the frame pair
            // again.
            SetFrameDecoded();
        }

        /// <summary>
        /// Constructor which specifies the serial port handler
        /// </summary>
        /// <param name="handler"></param>
        public GoToSleepMode(commPortHandler handler) : base(handler) { SetFrameDecoded(); }

        /// <summary>
        /// Constructor which specifies the serial port handler
        /// </summary>
        /// <param name="portname">portname</param>
        /// <param name="baudrate">baudrate</param>
        public GoToSleepMode(string portname, int baudrate) : base(portname, baudrate) { SetFrameDecoded(); }

        /// <summary>
        /// Setting a Sleep Type
        /// </summary>
        public GoToSleepMode.status Status
        {
            set
            {
                _status = value;
            }
        }


        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded f = new CommandsInterpreter.FrameDecoded();
            f.ID = CommandsInterpreter.CommandsID.GoToSleepMode;
            f.Command = commandFrameType;
            // Produces "0xAB: Go To Sleep Mode\r\n".
            f.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";
            f.Answer = answerFrameType;
            f.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";

            CommandsInterpreter.AddNewFrame(f);
        }

        /// <summary>
        /// Return the resource name of the command
        /// </summary>
        /// <returns>the resource name of the command</returns>
        public override string ToString()
        {
            return "Go To Sleep Mode";
        }

        protected override void reset()
        {
            completed = false;
        }

        protected override ICommunicationFrame CommandFrame()
        {
            // Yields no frame once it has gone out; reset clears the flag so the command can be
            // sent again.
            if (completed)
                return null;

            StdPayload p = new StdPayload();

           // Sent as a 16-bit value: Disabled is 0, Enabled is 1.
           p.Append((ushort)_status);

            StdHeader h = new StdHeader();
            h.FrameType = commandFrameType;
            h.PayloadLength = p.Size;

            // Set before returning, so a second call in the same run gives null instead of a
            // duplicate frame.
            completed = true;


            return new StdCommunicationFrame(h, p);
        }

        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            // Checked before the answer type, so a device rejection is reported as CommandFailed
            // and not as a communication fault.
            if (head.FrameType == errorFrameType)
                return new CommandResult(CommandResultOutcomes.CommandFailed, "Command failed");

            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");

            // The answer payload is not read; any 0xAC frame counts as success.
            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }

    }
}

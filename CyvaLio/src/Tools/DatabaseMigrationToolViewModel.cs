/*
 * View model reached through a single shared Instance, created the first time Instance is read.
 * Its properties only hand back application-wide single instances for skin, datalog manager,
 * interface, dialogs, connection, device parameters and measures, the MC608 device, Modbus
 * commands and the message tool, so bindings can reach them through one object. It holds no state
 * of its own apart from a message window field, and its constructor body is empty. Because the
 * constructor is public, code that calls new gets a separate object that is not the one Instance
 * returns.
 */
using System;
using System.Windows;
using System.Xml.Serialization;

using PelneTia;
using UniversalConnect;
using UniversalConnect.Modbus;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;

using CyvaLio.Utility;
using CyvaLio.Modbus;
using CyvaLio.Tools;
using System.Windows.Controls;
using Microsoft.Data.Sqlite;

using static CyvaLio.Utility.MessageTool;
using System.Security.Cryptography;


namespace CyvaLio.Tools
{
    public class DatabaseMigrationToolViewModel : ObservableObject
    {
        // Single ton pattern
        private static DatabaseMigrationToolViewModel _instance;
        /// <summary>
        /// The first read creates the object and later reads return the same one; there is no
        /// locking around the creation.
        /// </summary>
        public static DatabaseMigrationToolViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DatabaseMigrationToolViewModel();
                }
                return _instance;
            }
        }



        private CyvaLio.Utility.MessageToolWindow msgTool;




        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        public DatalogManager DataManager
        {
            get { return DatalogManager.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }

        public WaitDialogParams WaitDialogParams
        {
            get { return WaitDialogParams.Instance; }
        }
        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }
        public ReadOnlyParameters DeviceMeasures
        {
            get { return ReadOnlyParameters.Instance; }
        }

        public UniversalConnect.Memory.Parameters DeviceParameters
        {
            get { return UniversalConnect.Memory.Parameters.Instance; }
        }

        public CommandDialogParams CommandDialogParams
        {
            get { return CommandDialogParams.Instance; }
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public MC608 MC608_Device
        {
            get { return MC608.Instance; }
        }

        /// <summary>
        /// Gives bindings access to the shared Modbus command set.
        /// </summary>
        public UniversalConnect.Modbus.Commands MBCommands
        {
            get { return UniversalConnect.Modbus.Commands.Instance; }
        }

        /// <summary>
        /// Gives bindings access to the shared message tool settings.
        /// </summary>
        public MessageTool MessageToolParams
        {
            get { return MessageTool.Instance; }
        }




        // ------------------------ ViewModel component  ------------------------

        public DatabaseMigrationToolViewModel()
        {

        }


    }
}

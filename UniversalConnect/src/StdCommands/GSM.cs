/*
 * Builds the two fixed lists of GSM target variables: one of configuration values and one of
 * status and action items. Each getList call constructs fresh instances in a fixed order and
 * returns them as a read-only collection. Callers therefore share no objects between calls and
 * cannot add or remove entries.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    internal static class AllGSMVarsLister
    {
        /// <summary>
        /// Returns the configuration variables in ascending ID order, from Mobile_num_1 (ID 0x1) to
        /// Enable_remote_update (ID 0x44). Any caller that walks the collection sees them in that
        /// order.
        /// </summary>
        public static System.Collections.Generic.ICollection<ITargetWritable> getList()
        {
            // A collection initializer, so the entry order below is the order callers get. A
            // variable class defined elsewhere is not included until it is added here.
            System.Collections.Generic.List<ITargetWritable> l = new System.Collections.Generic.List<ITargetWritable>() {

                new Mobile_num_1(),
                new Mobile_num_2(),
                new Mobile_num_3(),
                new Mobile_num_4(),
                new Mobile_num_5(),
                new SMS_Service_center(),
                new Mail_address_1(),
                new Mail_address_2(),
                new Mail_address_3(),
                new Mail_address_4(),
                new Mail_address_5(),
                new Mail_address_sender(),
                new SMTP_server(),
                new SMTP_Port(),
                new SMTP_username(),
                new Smtp_password(),
                new APN(),
                new APN_username(),
                new APN_password(),
                new SIM_PIN(),
                new En_data_roaming(),
                new Hours_sms(),
                new Days_of_Week_sms(),
                new Days_of_Month_sms(),
                new Hours_email(),
                new Days_of_Week_email(),
                new Days_of_Month_email(),
                new Hours_email_att(),
                new Days_of_Week_email_att(),
                new Days_of_Month_email_att(),
                new Hours_Data(),
                new Days_of_Week_Data(),
                new Days_of_Month_Data(),
                new FTP_server(),
                new FTP_username(),
                new FTP_password(),
                new FTP_workdir_1(),
                new FTP_workdir_2(),
                new FTP_workdir_3(),
                new Email_send_by_ftp(),
                new Sensor_ID(),
                new Converter_ID(),
                new Enable_remote_update()

        };
 
           
            // AsReadOnly wraps the list without copying it. Through the returned ICollection, Add,
            // Remove and Clear throw NotSupportedException, but the wrapper does not freeze the
            // variable objects themselves.
            return ((System.Collections.Generic.List<ITargetWritable>)l).AsReadOnly();
        }
    }
}

namespace UniversalConnect.StdCommands
{
    internal static class AllGSMTestVarsLister
    {
        /// <summary>
        /// Built the same way as the configuration list, from a separate set of variables running
        /// from Operator_Connecteted to RESET_EEprom. No class appears in both lists.
        /// </summary>
        public static System.Collections.Generic.ICollection<ITargetWritable> getList()
        {
            // A fresh set of instances on every call, so state held by one call's objects never
            // shows up in another call's collection.
            System.Collections.Generic.List<ITargetWritable> l = new System.Collections.Generic.List<ITargetWritable>() {

                    new Operator_Connecteted(),
                    new Signal_strength(),
                    new Operator_name(),
                    new Mail_Body(),
                    new Mail_Attachment(),
                    new Mail_Send(),
                    new Mail_Send_Attach(),
                    new SMS_Body(),
                    new SMS_Send(),
                    new SMS_Sending_Status(),
                    new Mail_Sending_Status(),
                    new FTP_Test_Connection(),
                    new Data_Test_Connection(),
                    new FTP_Test_Status(),
                    new Data_Test_Status(),
                    new Sync_Date_Time(),
                    new Get_Date_Time(),
                    new Modem_Reset(),
                    new Modem_shutdown(),
                    new GSM_Status(),
                    new RESET_EEprom()

        };

            // Wrapped read-only like the configuration list, so a caller holding this collection
            // cannot change its contents or order.
            return ((System.Collections.Generic.List<ITargetWritable>)l).AsReadOnly();
        }
    }
}

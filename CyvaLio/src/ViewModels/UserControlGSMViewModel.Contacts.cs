/*
 * Backs the phone book and e-mail book of a WPF view with bound properties and commands. Each book
 * has five slots. Each slot has text fields, an enabled flag, and a pair of visibilities that
 * switch between the Edit button and the Confirm controls. All phone slots share one snapshot in
 * Phone_Edit, Phone_Edit_Prefix and Phone_Edit_Number, and all e-mail slots share one in
 * Email_Edit and Email_Edit_Address, so Cancel restores whatever the latest Edit of that book
 * saved. After every change, EnablePhones or EnableEmails recomputes which slots may be used.
 * FieldsInit brings the whole class back to empty, including the four schedules.
 */
using System.Net.Mail;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CyvaLio.ViewModels
{
    /// <summary>
    /// Phone book and e-mail book of the GSM board: five slots each, edited one at a time
    /// (Edit keeps the old values for Cancel; Confirm marks the configuration as changed).
    /// </summary>
    public partial class UserControlGSMViewModel
    {
        /// <summary>
        /// Model object for slot 1. Of the methods here, only Phone1_Clear writes its Name and
        /// Number, copying them from the bound properties so both hold the same empty strings.
        /// </summary>
        public GSM_Phone Phone1 = new GSM_Phone();
        /// <summary>
        /// Only EnablePhones assigns this flag, and there it is always true. Slots 2 to 5 instead
        /// follow the number of the slot before them.
        /// </summary>
        public bool Phone1_IsEnabled { get => _phone1_IsEnabled; set { if (value != _phone1_IsEnabled) { _phone1_IsEnabled = value; OnPropertyChanged(nameof(Phone1_IsEnabled)); } } }
        /// <summary>
        /// Like every bound property in this file, the setter raises OnPropertyChanged only when
        /// the value really differs. Assigning the same string again, as Cancel does after an
        /// unchanged edit, sends no notification to the view.
        /// </summary>
        public string Phone1_Name { get => _Phone1_Name; set { if (value != _Phone1_Name) { _Phone1_Name = value; OnPropertyChanged(nameof(Phone1_Name)); } } }
        public string Phone1_Number { get => _Phone1_Number; set { if (value != _Phone1_Number) { _Phone1_Number = value; OnPropertyChanged(nameof(Phone1_Number)); } } }
        /// <summary>
        /// The methods that change this pair always set the two visibilities as opposites: Edit
        /// gives Hidden/Visible, while Confirm, Cancel and FieldsInit give Visible/Hidden.
        /// </summary>
        public Visibility Phone1_Edit_Visibility { get => _phone1_Edit_Visibility; set { if (value != _phone1_Edit_Visibility) { _phone1_Edit_Visibility = value; OnPropertyChanged(nameof(Phone1_Edit_Visibility)); } } }
        public Visibility Phone1_Confirm_Visibility { get => _phone1_Confirm_Visibility; set { if (value != _phone1_Confirm_Visibility) { _phone1_Confirm_Visibility = value; OnPropertyChanged(nameof(Phone1_Confirm_Visibility)); } } }
        /// <summary>
        /// Each command is created on its first read and cached in its backing field through ??=,
        /// so the view always gets the same instance. The command parameter is ignored.
        /// </summary>
        public ICommand Phone1_Edit_Cmd => _phone1_Edit_Cmd ??= new RelayCommand(param => Phone1_Edit());
        public ICommand Phone1_Confirm_Cmd => _phone1_Confirm_Cmd ??= new RelayCommand(param => Phone1_Confirm());
        public ICommand Phone1_Cancel_Cmd => _Phone1_Cancel_Cmd ??= new RelayCommand(param => Phone1_Cancel());
        public ICommand Phone1_Delete_Cmd => _Phone1_Delete_Cmd ??= new RelayCommand(param => Phone1_Delete());
        /// <summary>
        /// The snapshot must be taken before the user types anything, otherwise Cancel would have
        /// nothing older to restore. The area code lives in CommonResources.Instance rather than in
        /// this class, so it is saved alongside the name and number.
        /// </summary>
        private void Phone1_Edit()
        {
            Phone_Edit = Phone1_Name;
            Phone_Edit_Prefix = CommonResources.Instance.AreaCode1;
            Phone_Edit_Number = Phone1_Number;
            // Hiding Edit and showing Confirm is the only state change Edit makes. The bound
            // properties themselves are then edited directly, which is why Cancel has to write the
            // snapshot back into them.
            Phone1_Edit_Visibility = Visibility.Hidden;
            Phone1_Confirm_Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Nothing is validated here. Any name or number, including an empty one, is accepted,
        /// because the edited values already sit in the bound properties and Confirm only leaves
        /// edit mode.
        /// </summary>
        private void Phone1_Confirm()
        {
            Phone1_Edit_Visibility = Visibility.Visible;
            Phone1_Confirm_Visibility = Visibility.Hidden;
            // The enable chain is refreshed because the confirmed number decides whether slot 2
            // may be used. For example, if Phone1_Number went from empty to filled,
            // Phone2_IsEnabled turns true. If it was erased, only Phone2_IsEnabled turns false,
            // since slots 3 to 5 each look only at their own predecessor.
            EnablePhones();
            FileNameBackground = Brushes.Yellow;
        }
        /// <summary>
        /// FileNameBackground is left untouched here because the slot goes back to the values
        /// captured by the last phone Edit.
        /// </summary>
        private void Phone1_Cancel()
        {
            Phone1_Name = Phone_Edit;
            // This writes into the shared CommonResources.Instance, so the restored area code is
            // seen by anything else that reads AreaCode1, not only by this view model.
            CommonResources.Instance.AreaCode1 = Phone_Edit_Prefix;
            Phone1_Number = Phone_Edit_Number;
            Phone1_Edit_Visibility = Visibility.Visible;
            Phone1_Confirm_Visibility = Visibility.Hidden;
            // This call is needed because the restore can refill or empty Phone1_Number, which
            // changes whether slot 2 is enabled.
            EnablePhones();
        }
        private void Phone1_Delete()
        {
            Phone1_Clear();
            // Delete adds the same yellow marker that Confirm sets. Clear alone does not set it,
            // which lets FieldsInit empty every slot without flagging the configuration as
            // changed.
            FileNameBackground = Brushes.Yellow;
        }
        /// <summary>
        /// The bound properties are emptied first and then copied into the model object, so the
        /// order matters: reversing it would copy the old values. The area code and both
        /// visibilities are left as they are, which is why FieldsInit resets the visibilities
        /// itself after each Clear.
        /// </summary>
        private void Phone1_Clear()
        {
            Phone1_Name = string.Empty;
            Phone1_Number = string.Empty;
            Phone1.Name = Phone1_Name;
            Phone1.Number = Phone1_Number;
            EnablePhones();
        }

        /// <summary>
        /// Slot 2 repeats the slot 1 pattern with AreaCode2 and its own model object. EnablePhones
        /// enables it only while Phone1_Number is not null or empty.
        /// </summary>
        public GSM_Phone Phone2 = new GSM_Phone();
        public bool Phone2_IsEnabled { get => _phone2_IsEnabled; set { if (value != _phone2_IsEnabled) { _phone2_IsEnabled = value; OnPropertyChanged(nameof(Phone2_IsEnabled)); } } }
        public string Phone2_Name { get => _Phone2_Name; set { if (value != _Phone2_Name) { _Phone2_Name = value; OnPropertyChanged(nameof(Phone2_Name)); } } }
        public string Phone2_Number { get => _Phone2_Number; set { if (value != _Phone2_Number) { _Phone2_Number = value; OnPropertyChanged(nameof(Phone2_Number)); } } }
        public Visibility Phone2_Edit_Visibility { get => _phone2_Edit_Visibility; set { if (value != _phone2_Edit_Visibility) { _phone2_Edit_Visibility = value; OnPropertyChanged(nameof(Phone2_Edit_Visibility)); } } }
        public Visibility Phone2_Confirm_Visibility { get => _phone2_Confirm_Visibility; set { if (value != _phone2_Confirm_Visibility) { _phone2_Confirm_Visibility = value; OnPropertyChanged(nameof(Phone2_Confirm_Visibility)); } } }
        public ICommand Phone2_Edit_Cmd => _phone2_Edit_Cmd ??= new RelayCommand(param => Phone2_Edit());
        public ICommand Phone2_Confirm_Cmd => _phone2_Confirm_Cmd ??= new RelayCommand(param => Phone2_Confirm());
        public ICommand Phone2_Cancel_Cmd => _Phone2_Cancel_Cmd ??= new RelayCommand(param => Phone2_Cancel());
        public ICommand Phone2_Delete_Cmd => _Phone2_Delete_Cmd ??= new RelayCommand(param => Phone2_Delete());
        /// <summary>
        /// This overwrites the snapshot left by any earlier phone Edit. If slot 1 were still in
        /// edit mode, its Cancel would now restore slot 2's name, prefix and number, so only one
        /// phone slot should be in edit mode at a time.
        /// </summary>
        private void Phone2_Edit()
        {
            Phone_Edit = Phone2_Name;
            Phone_Edit_Prefix = CommonResources.Instance.AreaCode2;
            Phone_Edit_Number = Phone2_Number;
            Phone2_Edit_Visibility = Visibility.Hidden;
            Phone2_Confirm_Visibility = Visibility.Visible;
        }
        private void Phone2_Confirm()
        {
            Phone2_Edit_Visibility = Visibility.Visible;
            Phone2_Confirm_Visibility = Visibility.Hidden;
            EnablePhones();
            FileNameBackground = Brushes.Yellow;
        }
        /// <summary>
        /// Cancel restores AreaCode2, not AreaCode1, so the prefix it puts back must come from a
        /// slot 2 Edit for the restore to be meaningful.
        /// </summary>
        private void Phone2_Cancel()
        {
            Phone2_Name = Phone_Edit;
            CommonResources.Instance.AreaCode2 = Phone_Edit_Prefix;
            Phone2_Number = Phone_Edit_Number;
            Phone2_Edit_Visibility = Visibility.Visible;
            Phone2_Confirm_Visibility = Visibility.Hidden;
            EnablePhones();
        }
        private void Phone2_Delete()
        {
            // Deleting slot 2 empties Phone2_Number, so the EnablePhones call inside Clear
            // disables slot 3 even if slot 3 still holds a number.
            Phone2_Clear();
            FileNameBackground = Brushes.Yellow;
        }
        private void Phone2_Clear()
        {
            Phone2_Name = string.Empty;
            Phone2_Number = string.Empty;
            Phone2.Name = Phone2_Name;
            Phone2.Number = Phone2_Number;
            EnablePhones();
        }

        /// <summary>
        /// Slot 3 uses AreaCode3 and is enabled only while Phone2_Number is filled.
        /// </summary>
        public GSM_Phone Phone3 = new GSM_Phone();
        public bool Phone3_IsEnabled { get => _phone3_IsEnabled; set { if (value != _phone3_IsEnabled) { _phone3_IsEnabled = value; OnPropertyChanged(nameof(Phone3_IsEnabled)); } } }
        public string Phone3_Name { get => _Phone3_Name; set { if (value != _Phone3_Name) { _Phone3_Name = value; OnPropertyChanged(nameof(Phone3_Name)); } } }
        public string Phone3_Number { get => _Phone3_Number; set { if (value != _Phone3_Number) { _Phone3_Number = value; OnPropertyChanged(nameof(Phone3_Number)); } } }
        public Visibility Phone3_Edit_Visibility { get => _phone3_Edit_Visibility; set { if (value != _phone3_Edit_Visibility) { _phone3_Edit_Visibility = value; OnPropertyChanged(nameof(Phone3_Edit_Visibility)); } } }
        public Visibility Phone3_Confirm_Visibility { get => _phone3_Confirm_Visibility; set { if (value != _phone3_Confirm_Visibility) { _phone3_Confirm_Visibility = value; OnPropertyChanged(nameof(Phone3_Confirm_Visibility)); } } }
        public ICommand Phone3_Edit_Cmd => _phone3_Edit_Cmd ??= new RelayCommand(param => Phone3_Edit());
        public ICommand Phone3_Confirm_Cmd => _phone3_Confirm_Cmd ??= new RelayCommand(param => Phone3_Confirm());
        public ICommand Phone3_Cancel_Cmd => _Phone3_Cancel_Cmd ??= new RelayCommand(param => Phone3_Cancel());
        public ICommand Phone3_Delete_Cmd => _Phone3_Delete_Cmd ??= new RelayCommand(param => Phone3_Delete());
        /// <summary>
        /// This replaces the shared phone snapshot with slot 3's values, including AreaCode3 from
        /// CommonResources.Instance.
        /// </summary>
        private void Phone3_Edit()
        {
            Phone_Edit = Phone3_Name;
            Phone_Edit_Prefix = CommonResources.Instance.AreaCode3;
            Phone_Edit_Number = Phone3_Number;
            Phone3_Edit_Visibility = Visibility.Hidden;
            Phone3_Confirm_Visibility = Visibility.Visible;
        }
        private void Phone3_Confirm()
        {
            Phone3_Edit_Visibility = Visibility.Visible;
            Phone3_Confirm_Visibility = Visibility.Hidden;
            EnablePhones();
            FileNameBackground = Brushes.Yellow;
        }
        private void Phone3_Cancel()
        {
            Phone3_Name = Phone_Edit;
            CommonResources.Instance.AreaCode3 = Phone_Edit_Prefix;
            Phone3_Number = Phone_Edit_Number;
            Phone3_Edit_Visibility = Visibility.Visible;
            Phone3_Confirm_Visibility = Visibility.Hidden;
            EnablePhones();
        }
        private void Phone3_Delete()
        {
            Phone3_Clear();
            FileNameBackground = Brushes.Yellow;
        }
        private void Phone3_Clear()
        {
            Phone3_Name = string.Empty;
            Phone3_Number = string.Empty;
            Phone3.Name = Phone3_Name;
            Phone3.Number = Phone3_Number;
            EnablePhones();
        }

        /// <summary>
        /// Slot 4 uses AreaCode4 and is enabled only while Phone3_Number is filled.
        /// </summary>
        public GSM_Phone Phone4 = new GSM_Phone();
        public bool Phone4_IsEnabled { get => _phone4_IsEnabled; set { if (value != _phone4_IsEnabled) { _phone4_IsEnabled = value; OnPropertyChanged(nameof(Phone4_IsEnabled)); } } }
        public string Phone4_Name { get => _Phone4_Name; set { if (value != _Phone4_Name) { _Phone4_Name = value; OnPropertyChanged(nameof(Phone4_Name)); } } }
        public string Phone4_Number { get => _Phone4_Number; set { if (value != _Phone4_Number) { _Phone4_Number = value; OnPropertyChanged(nameof(Phone4_Number)); } } }
        public Visibility Phone4_Edit_Visibility { get => _phone4_Edit_Visibility; set { if (value != _phone4_Edit_Visibility) { _phone4_Edit_Visibility = value; OnPropertyChanged(nameof(Phone4_Edit_Visibility)); } } }
        public Visibility Phone4_Confirm_Visibility { get => _phone4_Confirm_Visibility; set { if (value != _phone4_Confirm_Visibility) { _phone4_Confirm_Visibility = value; OnPropertyChanged(nameof(Phone4_Confirm_Visibility)); } } }
        public ICommand Phone4_Edit_Cmd => _phone4_Edit_Cmd ??= new RelayCommand(param => Phone4_Edit());
        public ICommand Phone4_Confirm_Cmd => _phone4_Confirm_Cmd ??= new RelayCommand(param => Phone4_Confirm());
        public ICommand Phone4_Cancel_Cmd => _Phone4_Cancel_Cmd ??= new RelayCommand(param => Phone4_Cancel());
        public ICommand Phone4_Delete_Cmd => _Phone4_Delete_Cmd ??= new RelayCommand(param => Phone4_Delete());
        private void Phone4_Edit()
        {
            Phone_Edit = Phone4_Name;
            Phone_Edit_Prefix = CommonResources.Instance.AreaCode4;
            Phone_Edit_Number = Phone4_Number;
            Phone4_Edit_Visibility = Visibility.Hidden;
            Phone4_Confirm_Visibility = Visibility.Visible;
        }
        private void Phone4_Confirm()
        {
            Phone4_Edit_Visibility = Visibility.Visible;
            Phone4_Confirm_Visibility = Visibility.Hidden;
            EnablePhones();
            FileNameBackground = Brushes.Yellow;
        }
        private void Phone4_Cancel()
        {
            // The restore goes through the property setters, so the view is notified only for
            // fields whose value actually changes back.
            Phone4_Name = Phone_Edit;
            CommonResources.Instance.AreaCode4 = Phone_Edit_Prefix;
            Phone4_Number = Phone_Edit_Number;
            Phone4_Edit_Visibility = Visibility.Visible;
            Phone4_Confirm_Visibility = Visibility.Hidden;
            EnablePhones();
        }
        private void Phone4_Delete()
        {
            Phone4_Clear();
            FileNameBackground = Brushes.Yellow;
        }
        private void Phone4_Clear()
        {
            Phone4_Name = string.Empty;
            Phone4_Number = string.Empty;
            Phone4.Name = Phone4_Name;
            Phone4.Number = Phone4_Number;
            EnablePhones();
        }

        /// <summary>
        /// Slot 5 ends the chain. Its number enables nothing further, because EnablePhones reads
        /// only Phone1_Number through Phone4_Number.
        /// </summary>
        public GSM_Phone Phone5 = new GSM_Phone();
        public bool Phone5_IsEnabled { get => _phone5_IsEnabled; set { if (value != _phone5_IsEnabled) { _phone5_IsEnabled = value; OnPropertyChanged(nameof(Phone5_IsEnabled)); } } }
        public string Phone5_Name { get => _Phone5_Name; set { if (value != _Phone5_Name) { _Phone5_Name = value; OnPropertyChanged(nameof(Phone5_Name)); } } }
        public string Phone5_Number { get => _Phone5_Number; set { if (value != _Phone5_Number) { _Phone5_Number = value; OnPropertyChanged(nameof(Phone5_Number)); } } }
        public Visibility Phone5_Edit_Visibility { get => _phone5_Edit_Visibility; set { if (value != _phone5_Edit_Visibility) { _phone5_Edit_Visibility = value; OnPropertyChanged(nameof(Phone5_Edit_Visibility)); } } }
        public Visibility Phone5_Confirm_Visibility { get => _phone5_Confirm_Visibility; set { if (value != _phone5_Confirm_Visibility) { _phone5_Confirm_Visibility = value; OnPropertyChanged(nameof(Phone5_Confirm_Visibility)); } } }
        public ICommand Phone5_Edit_Cmd => _phone5_Edit_Cmd ??= new RelayCommand(param => Phone5_Edit());
        public ICommand Phone5_Confirm_Cmd => _phone5_Confirm_Cmd ??= new RelayCommand(param => Phone5_Confirm());
        public ICommand Phone5_Cancel_Cmd => _Phone5_Cancel_Cmd ??= new RelayCommand(param => Phone5_Cancel());
        public ICommand Phone5_Delete_Cmd => _Phone5_Delete_Cmd ??= new RelayCommand(param => Phone5_Delete());
        private void Phone5_Edit()
        {
            Phone_Edit = Phone5_Name;
            Phone_Edit_Prefix = CommonResources.Instance.AreaCode5;
            Phone_Edit_Number = Phone5_Number;
            Phone5_Edit_Visibility = Visibility.Hidden;
            Phone5_Confirm_Visibility = Visibility.Visible;
        }
        private void Phone5_Confirm()
        {
            Phone5_Edit_Visibility = Visibility.Visible;
            Phone5_Confirm_Visibility = Visibility.Hidden;
            EnablePhones();
            FileNameBackground = Brushes.Yellow;
        }
        private void Phone5_Cancel()
        {
            Phone5_Name = Phone_Edit;
            CommonResources.Instance.AreaCode5 = Phone_Edit_Prefix;
            Phone5_Number = Phone_Edit_Number;
            Phone5_Edit_Visibility = Visibility.Visible;
            Phone5_Confirm_Visibility = Visibility.Hidden;
            EnablePhones();
        }
        private void Phone5_Delete()
        {
            // As in the other slots, Delete asks for no confirmation. It empties the slot and
            // marks the configuration as changed in one step.
            Phone5_Clear();
            FileNameBackground = Brushes.Yellow;
        }
        private void Phone5_Clear()
        {
            Phone5_Name = string.Empty;
            Phone5_Number = string.Empty;
            Phone5.Name = Phone5_Name;
            Phone5.Number = Phone5_Number;
            EnablePhones();
        }

        /// <summary>
        /// Model object for e-mail slot 1. As with the phones, only Email1_Clear writes its Name
        /// and Address. The address, not the name, drives EnableEmails.
        /// </summary>
        public GSM_Email Email1 = new GSM_Email();
        public bool Email1_IsEnabled { get => _email1_IsEnabled; set { if (value != _email1_IsEnabled) { _email1_IsEnabled = value; OnPropertyChanged(nameof(Email1_IsEnabled)); } } }
        public string Email1_Name { get => _Email1_Name; set { if (value != _Email1_Name) { _Email1_Name = value; OnPropertyChanged(nameof(Email1_Name)); } } }
        public string Email1_Address { get => _Email1_Address; set { if (value != _Email1_Address) { _Email1_Address = value; OnPropertyChanged(nameof(Email1_Address)); } } }
        public Visibility Email1_Edit_Visibility { get => _Email1_Edit_Visibility; set { if (value != _Email1_Edit_Visibility) { _Email1_Edit_Visibility = value; OnPropertyChanged(nameof(Email1_Edit_Visibility)); } } }
        public Visibility Email1_Confirm_Visibility { get => _Email1_Confirm_Visibility; set { if (value != _Email1_Confirm_Visibility) { _Email1_Confirm_Visibility = value; OnPropertyChanged(nameof(Email1_Confirm_Visibility)); } } }
        public ICommand Email1_Edit_Cmd => _Email1_Edit_Cmd ??= new RelayCommand(param => Email1_Edit());
        public ICommand Email1_Confirm_Cmd => _Email1_Confirm_Cmd ??= new RelayCommand(param => Email1_Confirm());
        public ICommand Email1_Cancel_Cmd => _Email1_Cancel_Cmd ??= new RelayCommand(param => Email1_Cancel());
        public ICommand Email1_Delete_Cmd => _Email1_Delete_Cmd ??= new RelayCommand(param => Email1_Delete());
        /// <summary>
        /// This stores the slot's name and address in the snapshot shared by all five e-mail slots.
        /// Unlike the phone Edit, there is no prefix to save.
        /// </summary>
        private void Email1_Edit()
        {
            Email_Edit = Email1_Name;
            Email_Edit_Address = Email1_Address;
            Email1_Edit_Visibility = Visibility.Hidden;
            Email1_Confirm_Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Only the address is validated; the name can be any text. If the check fails, a message
        /// box is shown and the visibilities stay as Edit set them, so the slot remains in edit
        /// mode until a valid address is confirmed or Cancel is used.
        /// </summary>
        private void Email1_Confirm()
        {
            // For an empty address, MailAddress.TryCreate returns false, so Confirm refuses it.
            // Emptying a slot is done through Delete, which skips this check.
            if (IsMailAddress(Email1_Address))
            {
                Email1_Edit_Visibility = Visibility.Visible;
                Email1_Confirm_Visibility = Visibility.Hidden;
                EnableEmails();
                FileNameBackground = Brushes.Yellow;
            }
            else
            {
                MessageBox.Show("Email Address is incorrect");
            }
        }
        /// <summary>
        /// Cancel writes back the snapshot without passing it through IsMailAddress, and it does
        /// not mark the configuration as changed.
        /// </summary>
        private void Email1_Cancel()
        {
            Email1_Name = Email_Edit;
            Email1_Address = Email_Edit_Address;
            Email1_Edit_Visibility = Visibility.Visible;
            Email1_Confirm_Visibility = Visibility.Hidden;
            // This call is needed because the restored address may differ in emptiness from the
            // edited one, which changes whether slot 2 is enabled.
            EnableEmails();
        }
        private void Email1_Delete()
        {
            Email1_Clear();
            FileNameBackground = Brushes.Yellow;
        }
        /// <summary>
        /// Clearing empties both bound strings and mirrors them into Email1. Visibilities are
        /// untouched, which is why FieldsInit resets them right after calling this.
        /// </summary>
        private void Email1_Clear()
        {
            Email1_Name = string.Empty;
            Email1_Address = string.Empty;
            Email1.Name = Email1_Name;
            Email1.Address = Email1_Address;
            EnableEmails();
        }

        /// <summary>
        /// Email slot 2 is enabled only while Email1_Address is filled, whatever Email1_Name holds.
        /// </summary>
        public GSM_Email Email2 = new GSM_Email();
        public bool Email2_IsEnabled { get => _Email2_IsEnabled; set { if (value != _Email2_IsEnabled) { _Email2_IsEnabled = value; OnPropertyChanged(nameof(Email2_IsEnabled)); } } }
        public string Email2_Name { get => _Email2_Name; set { if (value != _Email2_Name) { _Email2_Name = value; OnPropertyChanged(nameof(Email2_Name)); } } }
        public string Email2_Address { get => _Email2_Address; set { if (value != _Email2_Address) { _Email2_Address = value; OnPropertyChanged(nameof(Email2_Address)); } } }
        public Visibility Email2_Edit_Visibility { get => _Email2_Edit_Visibility; set { if (value != _Email2_Edit_Visibility) { _Email2_Edit_Visibility = value; OnPropertyChanged(nameof(Email2_Edit_Visibility)); } } }
        public Visibility Email2_Confirm_Visibility { get => _Email2_Confirm_Visibility; set { if (value != _Email2_Confirm_Visibility) { _Email2_Confirm_Visibility = value; OnPropertyChanged(nameof(Email2_Confirm_Visibility)); } } }
        public ICommand Email2_Edit_Cmd => _Email2_Edit_Cmd ??= new RelayCommand(param => Email2_Edit());
        public ICommand Email2_Confirm_Cmd => _Email2_Confirm_Cmd ??= new RelayCommand(param => Email2_Confirm());
        public ICommand Email2_Cancel_Cmd => _Email2_Cancel_Cmd ??= new RelayCommand(param => Email2_Cancel());
        public ICommand Email2_Delete_Cmd => _Email2_Delete_Cmd ??= new RelayCommand(param => Email2_Delete());
        /// <summary>
        /// This overwrites the shared e-mail snapshot, so a pending Cancel on another e-mail slot
        /// would now restore slot 2's values.
        /// </summary>
        private void Email2_Edit()
        {
            Email_Edit = Email2_Name;
            Email_Edit_Address = Email2_Address;
            Email2_Edit_Visibility = Visibility.Hidden;
            Email2_Confirm_Visibility = Visibility.Visible;
        }
        private void Email2_Confirm()
        {
            // The same address check as slot 1 applies. A value with a display name in front of an
            // address in angle brackets is rejected, because the parsed Address differs from the
            // input.
            if (IsMailAddress(Email2_Address))
            {
                Email2_Edit_Visibility = Visibility.Visible;
                Email2_Confirm_Visibility = Visibility.Hidden;
                EnableEmails();
                FileNameBackground = Brushes.Yellow;
            }
            else
            {
                MessageBox.Show("Email Address is incorrect");
            }
        }
        private void Email2_Cancel()
        {
            Email2_Name = Email_Edit;
            Email2_Address = Email_Edit_Address;
            Email2_Edit_Visibility = Visibility.Visible;
            Email2_Confirm_Visibility = Visibility.Hidden;
            EnableEmails();
        }
        private void Email2_Delete()
        {
            Email2_Clear();
            FileNameBackground = Brushes.Yellow;
        }
        private void Email2_Clear()
        {
            Email2_Name = string.Empty;
            Email2_Address = string.Empty;
            Email2.Name = Email2_Name;
            Email2.Address = Email2_Address;
            EnableEmails();
        }

        /// <summary>
        /// Email slot 3 is enabled only while Email2_Address is filled.
        /// </summary>
        public GSM_Email Email3 = new GSM_Email();
        public bool Email3_IsEnabled { get => _Email3_IsEnabled; set { if (value != _Email3_IsEnabled) { _Email3_IsEnabled = value; OnPropertyChanged(nameof(Email3_IsEnabled)); } } }
        public string Email3_Name { get => _Email3_Name; set { if (value != _Email3_Name) { _Email3_Name = value; OnPropertyChanged(nameof(Email3_Name)); } } }
        public string Email3_Address { get => _Email3_Address; set { if (value != _Email3_Address) { _Email3_Address = value; OnPropertyChanged(nameof(Email3_Address)); } } }
        public Visibility Email3_Edit_Visibility { get => _Email3_Edit_Visibility; set { if (value != _Email3_Edit_Visibility) { _Email3_Edit_Visibility = value; OnPropertyChanged(nameof(Email3_Edit_Visibility)); } } }
        public Visibility Email3_Confirm_Visibility { get => _Email3_Confirm_Visibility; set { if (value != _Email3_Confirm_Visibility) { _Email3_Confirm_Visibility = value; OnPropertyChanged(nameof(Email3_Confirm_Visibility)); } } }
        public ICommand Email3_Edit_Cmd => _Email3_Edit_Cmd ??= new RelayCommand(param => Email3_Edit());
        public ICommand Email3_Confirm_Cmd => _Email3_Confirm_Cmd ??= new RelayCommand(param => Email3_Confirm());
        public ICommand Email3_Cancel_Cmd => _Email3_Cancel_Cmd ??= new RelayCommand(param => Email3_Cancel());
        public ICommand Email3_Delete_Cmd => _Email3_Delete_Cmd ??= new RelayCommand(param => Email3_Delete());
        private void Email3_Edit()
        {
            Email_Edit = Email3_Name;
            Email_Edit_Address = Email3_Address;
            Email3_Edit_Visibility = Visibility.Hidden;
            Email3_Confirm_Visibility = Visibility.Visible;
        }
        private void Email3_Confirm()
        {
            if (IsMailAddress(Email3_Address))
            {
                Email3_Edit_Visibility = Visibility.Visible;
                Email3_Confirm_Visibility = Visibility.Hidden;
                EnableEmails();
                FileNameBackground = Brushes.Yellow;
            }
            else
            {
                MessageBox.Show("Email Address is incorrect");
            }
        }
        private void Email3_Cancel()
        {
            Email3_Name = Email_Edit;
            Email3_Address = Email_Edit_Address;
            Email3_Edit_Visibility = Visibility.Visible;
            Email3_Confirm_Visibility = Visibility.Hidden;
            EnableEmails();
        }
        private void Email3_Delete()
        {
            // Deleting slot 3 empties Email3_Address, so slot 4 becomes disabled through
            // EnableEmails even if it still holds an address.
            Email3_Clear();
            FileNameBackground = Brushes.Yellow;
        }
        private void Email3_Clear()
        {
            Email3_Name = string.Empty;
            Email3_Address = string.Empty;
            Email3.Name = Email3_Name;
            Email3.Address = Email3_Address;
            EnableEmails();
        }

        /// <summary>
        /// Email slot 4 is enabled only while Email3_Address is filled.
        /// </summary>
        public GSM_Email Email4 = new GSM_Email();
        public bool Email4_IsEnabled { get => _Email4_IsEnabled; set { if (value != _Email4_IsEnabled) { _Email4_IsEnabled = value; OnPropertyChanged(nameof(Email4_IsEnabled)); } } }
        public string Email4_Name { get => _Email4_Name; set { if (value != _Email4_Name) { _Email4_Name = value; OnPropertyChanged(nameof(Email4_Name)); } } }
        public string Email4_Address { get => _Email4_Address; set { if (value != _Email4_Address) { _Email4_Address = value; OnPropertyChanged(nameof(Email4_Address)); } } }
        public Visibility Email4_Edit_Visibility { get => _Email4_Edit_Visibility; set { if (value != _Email4_Edit_Visibility) { _Email4_Edit_Visibility = value; OnPropertyChanged(nameof(Email4_Edit_Visibility)); } } }
        public Visibility Email4_Confirm_Visibility { get => _Email4_Confirm_Visibility; set { if (value != _Email4_Confirm_Visibility) { _Email4_Confirm_Visibility = value; OnPropertyChanged(nameof(Email4_Confirm_Visibility)); } } }
        public ICommand Email4_Edit_Cmd => _Email4_Edit_Cmd ??= new RelayCommand(param => Email4_Edit());
        public ICommand Email4_Confirm_Cmd => _Email4_Confirm_Cmd ??= new RelayCommand(param => Email4_Confirm());
        public ICommand Email4_Cancel_Cmd => _Email4_Cancel_Cmd ??= new RelayCommand(param => Email4_Cancel());
        public ICommand Email4_Delete_Cmd => _Email4_Delete_Cmd ??= new RelayCommand(param => Email4_Delete());
        private void Email4_Edit()
        {
            Email_Edit = Email4_Name;
            Email_Edit_Address = Email4_Address;
            Email4_Edit_Visibility = Visibility.Hidden;
            Email4_Confirm_Visibility = Visibility.Visible;
        }
        private void Email4_Confirm()
        {
            if (IsMailAddress(Email4_Address))
            {
                Email4_Edit_Visibility = Visibility.Visible;
                Email4_Confirm_Visibility = Visibility.Hidden;
                EnableEmails();
                FileNameBackground = Brushes.Yellow;
            }
            else
            {
                MessageBox.Show("Email Address is incorrect");
            }
        }
        private void Email4_Cancel()
        {
            Email4_Name = Email_Edit;
            Email4_Address = Email_Edit_Address;
            Email4_Edit_Visibility = Visibility.Visible;
            Email4_Confirm_Visibility = Visibility.Hidden;
            EnableEmails();
        }
        private void Email4_Delete()
        {
            Email4_Clear();
            FileNameBackground = Brushes.Yellow;
        }
        private void Email4_Clear()
        {
            Email4_Name = string.Empty;
            Email4_Address = string.Empty;
            Email4.Name = Email4_Name;
            Email4.Address = Email4_Address;
            EnableEmails();
        }

        /// <summary>
        /// Email slot 5 ends the e-mail chain. It is enabled only while Email4_Address is filled,
        /// and its own address enables nothing further.
        /// </summary>
        public GSM_Email Email5 = new GSM_Email();
        public bool Email5_IsEnabled { get => _Email5_IsEnabled; set { if (value != _Email5_IsEnabled) { _Email5_IsEnabled = value; OnPropertyChanged(nameof(Email5_IsEnabled)); } } }
        public string Email5_Name { get => _Email5_Name; set { if (value != _Email5_Name) { _Email5_Name = value; OnPropertyChanged(nameof(Email5_Name)); } } }
        public string Email5_Address { get => _Email5_Address; set { if (value != _Email5_Address) { _Email5_Address = value; OnPropertyChanged(nameof(Email5_Address)); } } }
        public Visibility Email5_Edit_Visibility { get => _Email5_Edit_Visibility; set { if (value != _Email5_Edit_Visibility) { _Email5_Edit_Visibility = value; OnPropertyChanged(nameof(Email5_Edit_Visibility)); } } }
        public Visibility Email5_Confirm_Visibility { get => _Email5_Confirm_Visibility; set { if (value != _Email5_Confirm_Visibility) { _Email5_Confirm_Visibility = value; OnPropertyChanged(nameof(Email5_Confirm_Visibility)); } } }
        public ICommand Email5_Edit_Cmd => _Email5_Edit_Cmd ??= new RelayCommand(param => Email5_Edit());
        /// <summary>
        /// This saves slot 5's name and address into the shared e-mail snapshot and switches its
        /// visibilities to edit mode, like the other slots.
        /// </summary>
        private void Email5_Edit()
        {
            Email_Edit = Email5_Name;
            Email_Edit_Address = Email5_Address;
            Email5_Edit_Visibility = Visibility.Hidden;
            Email5_Confirm_Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A slot can be filled once the one before it holds a number, so the book fills in order.
        /// </summary>
        private void EnablePhones()
        {
            // Worked example: with Phone1_Number filled and Phone2_Number empty, slot 2 is enabled
            // and slots 3 to 5 are disabled. Each flag looks only at the slot just before it, so a
            // gap makes every later slot whose predecessor is empty unavailable.
            Phone1_IsEnabled = true;
            Phone2_IsEnabled = !string.IsNullOrEmpty(Phone1_Number);
            Phone3_IsEnabled = !string.IsNullOrEmpty(Phone2_Number);
            Phone4_IsEnabled = !string.IsNullOrEmpty(Phone3_Number);
            Phone5_IsEnabled = !string.IsNullOrEmpty(Phone4_Number);
        }

        private void EnableEmails()
        {
            // The chain follows addresses only. A slot with a name but an empty address does not
            // enable the next slot.
            Email1_IsEnabled = true;
            Email2_IsEnabled = !string.IsNullOrEmpty(Email1_Address);
            Email3_IsEnabled = !string.IsNullOrEmpty(Email2_Address);
            Email4_IsEnabled = !string.IsNullOrEmpty(Email3_Address);
            Email5_IsEnabled = !string.IsNullOrEmpty(Email4_Address);
        }

        /// <summary>
        /// This returns true only when the whole input is exactly one bare address as MailAddress
        /// understands it.
        /// </summary>
        private static bool IsMailAddress(string address)
        {
            // TryCreate returns false for null, empty or unparsable input instead of throwing. The
            // comparison with mail.Address then rejects inputs that parse only because of extra
            // parts, such as a display name or angle brackets.
            return MailAddress.TryCreate(address, out MailAddress mail) && mail.Address == address;
        }

        /// <summary>
        /// Empties both books (no slot left in edit mode) and the four schedules.
        /// </summary>
        private void FieldsInit()
        {
            // Each Clear calls EnablePhones, so after the fifth one all numbers are empty: slot 1
            // ends enabled and slots 2 to 5 end disabled. Clear is used instead of Delete, so
            // FileNameBackground is not turned yellow by this reset.
            Phone1_Clear();
            Phone1_Edit_Visibility = Visibility.Visible;
            Phone1_Confirm_Visibility = Visibility.Hidden;
            Phone2_Clear();
            Phone2_Edit_Visibility = Visibility.Visible;
            Phone2_Confirm_Visibility = Visibility.Hidden;
            Phone3_Clear();
            Phone3_Edit_Visibility = Visibility.Visible;
            Phone3_Confirm_Visibility = Visibility.Hidden;
            Phone4_Clear();
            Phone4_Edit_Visibility = Visibility.Visible;
            Phone4_Confirm_Visibility = Visibility.Hidden;
            Phone5_Clear();
            Phone5_Edit_Visibility = Visibility.Visible;
            Phone5_Confirm_Visibility = Visibility.Hidden;
            // The same pattern as the phone slots applies. After the last Clear, EnableEmails
            // leaves only e-mail slot 1 enabled, and every slot is out of edit mode.
            Email1_Clear();
            Email1_Edit_Visibility = Visibility.Visible;
            Email1_Confirm_Visibility = Visibility.Hidden;
            Email2_Clear();
            Email2_Edit_Visibility = Visibility.Visible;
            Email2_Confirm_Visibility = Visibility.Hidden;
            Email3_Clear();
            Email3_Edit_Visibility = Visibility.Visible;
            Email3_Confirm_Visibility = Visibility.Hidden;
            Email4_Clear();
            Email4_Edit_Visibility = Visibility.Visible;
            Email4_Confirm_Visibility = Visibility.Hidden;
            Email5_Clear();
            Email5_Edit_Visibility = Visibility.Visible;
            Email5_Confirm_Visibility = Visibility.Hidden;
            SMS_Init(false);
            EMAIL_Init(false);
            ELOG_Init(false);
            FTP_Init(false);
        }
    }
}

/*
 * Fills the label-to-value lists behind the scheduler and dialing-prefix combo boxes and wraps
 * each list in several CollectionView objects. It also keeps a filterable list of network entries
 * and a few properties that notify bindings. ComboBoxGSM_Init has to run before the scheduler and
 * area-code views are read, because each view is only created inside it. All views of one kind
 * read the same shared list, so they differ only in their current item. Filtering takes two steps:
 * set MccFilter, then call ListaNetworksFilterExec, which clears ListaNetworksFiltered and refills
 * it with item instances taken from ListaNetworks.
 */
using CyvaLio.Properties;
using PelneTia;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static CyvaLio.MainWindow;

namespace CyvaLio
{
    /// <summary>
    /// Risorse comuni per l'aggiornamento dell'interfaccia grafica
    /// </summary>
    public partial class CommonResources : ObservableObject
    {

        /// <summary>
        /// Fills the shared lists once and builds the combo box views over them for the SMS, EMAIL,
        /// ELOG and FTP report schedulers and the five area-code selectors. Later calls do nothing.
        /// </summary>
        public void ComboBoxGSM_Init()
        {

            // This single check on SchedulerTypeList guards every list below. If SchedulerTypeList
            // already has entries from somewhere else, none of the other lists get filled and none
            // of the views get created.
            if (SchedulerTypeList.Count == 0)
            {
                // SchedulerType
                SchedulerTypeList.Add("None", (byte)DeviceSchedulerStruct.TypeOfScheduler.NoneWeb);
                // Each label is paired with a DeviceSchedulerStruct.TypeOfScheduler member cast to
                // byte. The scheduler-type and day-of-week lists get byte values, while the
                // interval, day-of-month and hour lists get uint values. Code that reads a
                // selected value back has to expect the width its own list was filled with.
                SchedulerTypeList.Add("Hourly Interval", (byte)DeviceSchedulerStruct.TypeOfScheduler.HourlyInterval);
                SchedulerTypeList.Add("Daily at Hour", (byte)DeviceSchedulerStruct.TypeOfScheduler.DailyAtHour);
                SchedulerTypeList.Add("Day Of Week", (byte)DeviceSchedulerStruct.TypeOfScheduler.DayOfWeek);
                SchedulerTypeList.Add("Day Of Month", (byte)DeviceSchedulerStruct.TypeOfScheduler.DayOfMonth);
                // The four views share one source list but each has its own current item. The SMS,
                // EMAIL, ELOG and FTP selectors can point at different entries, and a change to
                // the list affects all four.
                SMS_SchedulerTypes = new CollectionView(SchedulerTypeList);
                EMAIL_SchedulerTypes = new CollectionView(SchedulerTypeList);
                ELOG_SchedulerTypes = new CollectionView(SchedulerTypeList);
                FTP_SchedulerTypes = new CollectionView(SchedulerTypeList);

                // HourlyIntervals
                HourlyIntervalList.Add("1 h", (uint)DeviceSchedulerStruct.HourlyInterval.HourlyIntervalWeb_01h);
                // Only five intervals are offered: 1, 2, 4, 8 and 12 hours. An interval value that
                // is not one of these five members has no entry for a combo to select. There is no
                // 3, 6 or 24 hour choice unless lines are added here.
                HourlyIntervalList.Add("2 h", (uint)DeviceSchedulerStruct.HourlyInterval.HourlyIntervalWeb_02h);
                HourlyIntervalList.Add("4 h", (uint)DeviceSchedulerStruct.HourlyInterval.HourlyIntervalWeb_04h);
                HourlyIntervalList.Add("8 h", (uint)DeviceSchedulerStruct.HourlyInterval.HourlyIntervalWeb_08h);
                HourlyIntervalList.Add("12 h", (uint)DeviceSchedulerStruct.HourlyInterval.HourlyIntervalWeb_12h);
                SMS_HourlyIntervals = new CollectionView(HourlyIntervalList);
                EMAIL_HourlyIntervals = new CollectionView(HourlyIntervalList);
                ELOG_HourlyIntervals = new CollectionView(HourlyIntervalList);
                // Nothing here loops over the four services. Each list gets its SMS, EMAIL, ELOG
                // and FTP view written out by hand. Adding a service means adding one view line in
                // each of the five groups and a matching property below.
                FTP_HourlyIntervals = new CollectionView(HourlyIntervalList);

                // DayOfWeeks
                DayOfWeekList.Add("Monday", (byte)DeviceSchedulerStruct.DayOfWeek.Monday);
                // Days are added from Monday to Sunday. Each day keeps its
                // DeviceSchedulerStruct.DayOfWeek member cast to byte, not its place in this
                // sequence. Moving these lines around changes only the order of entries, never
                // which number a day maps to.
                DayOfWeekList.Add("Tuesday", (byte)DeviceSchedulerStruct.DayOfWeek.Tuesday);
                DayOfWeekList.Add("Wednesday", (byte)DeviceSchedulerStruct.DayOfWeek.Wednesday);
                DayOfWeekList.Add("Thursday", (byte)DeviceSchedulerStruct.DayOfWeek.Thursday);
                DayOfWeekList.Add("Friday", (byte)DeviceSchedulerStruct.DayOfWeek.Friday);
                DayOfWeekList.Add("Saturday", (byte)DeviceSchedulerStruct.DayOfWeek.Saturday);
                DayOfWeekList.Add("Sunday", (byte)DeviceSchedulerStruct.DayOfWeek.Sunday);
                SMS_DayOfWeeks = new CollectionView(DayOfWeekList);
                EMAIL_DayOfWeeks = new CollectionView(DayOfWeekList);
                ELOG_DayOfWeeks = new CollectionView(DayOfWeekList);
                FTP_DayOfWeeks = new CollectionView(DayOfWeekList);

                // DayOfMonths
                DayOfMonthList.Add("1", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_1);
                DayOfMonthList.Add("2", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_2);
                DayOfMonthList.Add("3", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_3);
                DayOfMonthList.Add("4", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_4);
                DayOfMonthList.Add("5", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_5);
                DayOfMonthList.Add("6", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_6);
                DayOfMonthList.Add("7", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_7);
                DayOfMonthList.Add("8", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_8);
                DayOfMonthList.Add("9", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_9);
                DayOfMonthList.Add("10", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_10);
                DayOfMonthList.Add("11", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_11);
                DayOfMonthList.Add("12", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_12);
                DayOfMonthList.Add("13", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_13);
                DayOfMonthList.Add("14", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_14);
                DayOfMonthList.Add("15", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_15);
                DayOfMonthList.Add("16", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_16);
                DayOfMonthList.Add("17", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_17);
                DayOfMonthList.Add("18", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_18);
                DayOfMonthList.Add("19", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_19);
                DayOfMonthList.Add("20", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_20);
                DayOfMonthList.Add("21", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_21);
                DayOfMonthList.Add("22", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_22);
                DayOfMonthList.Add("23", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_23);
                DayOfMonthList.Add("24", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_24);
                DayOfMonthList.Add("25", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_25);
                DayOfMonthList.Add("26", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_26);
                DayOfMonthList.Add("27", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_27);
                DayOfMonthList.Add("28", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_28);
                DayOfMonthList.Add("29", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_29);
                DayOfMonthList.Add("30", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_30);
                DayOfMonthList.Add("31", (uint)DeviceSchedulerStruct.DayOfMonth.DayOfMonth_31);
                SMS_DayOfMonths = new CollectionView(DayOfMonthList);
                EMAIL_DayOfMonths = new CollectionView(DayOfMonthList);
                ELOG_DayOfMonths = new CollectionView(DayOfMonthList);
                FTP_DayOfMonths = new CollectionView(DayOfMonthList);

                // Hours
                HoursList.Add("00:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_00);
                HoursList.Add("01:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_01);
                HoursList.Add("02:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_02);
                HoursList.Add("03:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_03);
                HoursList.Add("04:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_04);
                HoursList.Add("05:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_05);
                HoursList.Add("06:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_06);
                HoursList.Add("07:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_07);
                HoursList.Add("08:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_08);
                HoursList.Add("09:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_09);
                HoursList.Add("10:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_10);
                HoursList.Add("11:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_11);
                HoursList.Add("12:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_12);
                HoursList.Add("13:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_13);
                HoursList.Add("14:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_14);
                HoursList.Add("15:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_15);
                HoursList.Add("16:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_16);
                HoursList.Add("17:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_17);
                HoursList.Add("18:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_18);
                HoursList.Add("19:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_19);
                HoursList.Add("20:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_20);
                HoursList.Add("21:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_21);
                HoursList.Add("22:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_22);
                HoursList.Add("23:00", (uint)DeviceSchedulerStruct.HourOfDays.HourOfDay_23);
                SMS_Hours = new CollectionView(HoursList);
                EMAIL_Hours = new CollectionView(HoursList);
                ELOG_Hours = new CollectionView(HoursList);
                FTP_Hours = new CollectionView(HoursList);

                //AereaCode
                AeraCodeList.Add("---                                       ", "");

                // The key is the padded country name and the value is the dialing prefix written
                // with a leading "+". Several names share one prefix, for example "+1" and "+7",
                // so a prefix alone does not identify one entry.
                AeraCodeList.Add("Afghanistan                               ", "+93");
                // Every name key is padded with trailing spaces to one common width. A lookup by
                // key has to use the padded text: "Albania" without its trailing spaces is a
                // different key and does not find this entry. A new entry needs the same padding
                // to match the form of the others.
                AeraCodeList.Add("Albania                                   ", "+355");
                AeraCodeList.Add("Algeria                                   ", "+213");
                AeraCodeList.Add("American Samoa                            ", "+684");
                AeraCodeList.Add("Andorra                                   ", "+376");
                AeraCodeList.Add("Angola                                    ", "+244");
                AeraCodeList.Add("Anguilla                                  ", "+1264");
                AeraCodeList.Add("Antigua                                   ", "+1268");
                AeraCodeList.Add("Argentina                                 ", "+54");
                AeraCodeList.Add("Armenia                                   ", "+374");
                AeraCodeList.Add("Aruba                                     ", "+297");
                AeraCodeList.Add("Ascension Island                          ", "+247");
                AeraCodeList.Add("Australia                                 ", "+61");
                AeraCodeList.Add("Australian External Territories           ", "+672");
                AeraCodeList.Add("Austria                                   ", "+43");
                AeraCodeList.Add("Azerbaijan                                ", "+994");

                // Entries are grouped by first letter, with blank lines between groups, but the
                // order inside a group is not strictly alphabetical. Here Bahamas and Barbados are
                // added before Bahrain.
                AeraCodeList.Add("Bahamas                                   ", "+1242");
                AeraCodeList.Add("Barbados                                  ", "+1246");
                AeraCodeList.Add("Bahrain                                   ", "+973");
                AeraCodeList.Add("Bangladesh                                ", "+880");
                AeraCodeList.Add("Belarus                                   ", "+375");
                AeraCodeList.Add("Belgium                                   ", "+32");
                AeraCodeList.Add("Belize                                    ", "+501");
                AeraCodeList.Add("Benin                                     ", "+229");
                AeraCodeList.Add("Bermuda                                   ", "+1441");
                AeraCodeList.Add("Bhutan                                    ", "+975");
                AeraCodeList.Add("British Virgin Islands                    ", "+1284");
                AeraCodeList.Add("Bolivia                                   ", "+591");
                AeraCodeList.Add("Bosnia and Hercegovina                    ", "+387");
                AeraCodeList.Add("Botswana                                  ", "+267");
                AeraCodeList.Add("Brazil                                    ", "+55");
                // This is a second name for the same prefix as British Virgin Islands above. The
                // entry is added under its own key and shows up separately in the list.
                AeraCodeList.Add("British V.I.                              ", "+1284");
                AeraCodeList.Add("Brunei Darussalm                          ", "+673");
                AeraCodeList.Add("Bulgaria                                  ", "+359");
                AeraCodeList.Add("Burkina Faso                              ", "+226");
                AeraCodeList.Add("Burundi                                   ", "+257");

                AeraCodeList.Add("Cambodia                                  ", "+855");
                AeraCodeList.Add("Cameroon                                  ", "+237");
                AeraCodeList.Add("Canada                                    ", "+1");
                AeraCodeList.Add("CapeVerde Islands                         ", "+238");
                AeraCodeList.Add("Caribbean Nations                         ", "+1");
                AeraCodeList.Add("Cayman Islands                            ", "+1345");
                // This uses the same +238 prefix as CapeVerde Islands a few lines up, under a
                // different spelling. Either entry gives the same value, so a stored +238 cannot
                // tell which of the two names was picked.
                AeraCodeList.Add("Cape Verdi                                ", "+238");
                AeraCodeList.Add("Central African Republic                  ", "+236");
                AeraCodeList.Add("Chad                                      ", "+235");
                AeraCodeList.Add("Chile                                     ", "+56");
                AeraCodeList.Add("China (People's Republic)                 ", "+86");
                // +886 is added again further down under Taiwan. The keys differ, so both entries
                // are added and both are offered.
                AeraCodeList.Add("China-Taiwan                              ", "+886");
                AeraCodeList.Add("Colombia                                  ", "+57");
                AeraCodeList.Add("Comoros and Mayotte                       ", "+269");
                AeraCodeList.Add("Congo                                     ", "+242");
                AeraCodeList.Add("Cook Islands                              ", "+682");
                AeraCodeList.Add("Costa Rica                                ", "+506");
                AeraCodeList.Add("Croatia                                   ", "+385");
                AeraCodeList.Add("Cuba                                      ", "+53");
                AeraCodeList.Add("Cyprus                                    ", "+357");
                AeraCodeList.Add("Czech Republic                            ", "+420");

                AeraCodeList.Add("Denmark                                   ", "+45");
                AeraCodeList.Add("Diego Garcia                              ", "+246");
                AeraCodeList.Add("Dominca                                   ", "+1767");
                AeraCodeList.Add("Dominican Republic                        ", "+1809");
                AeraCodeList.Add("Djibouti                                  ", "+253");

                AeraCodeList.Add("Ecuador                                   ", "+593");
                AeraCodeList.Add("Egypt                                     ", "+20");
                AeraCodeList.Add("El Salvador                               ", "+503");
                AeraCodeList.Add("Equatorial Guinea                         ", "+240");
                AeraCodeList.Add("Eritrea                                   ", "+291");
                AeraCodeList.Add("Estonia                                   ", "+372");
                AeraCodeList.Add("Ethiopia                                  ", "+251");

                AeraCodeList.Add("Falkland Islands                          ", "+500");
                AeraCodeList.Add("Faroe (Faeroe) Islands (Denmark)          ", "+298");
                AeraCodeList.Add("Fiji                                      ", "+679");
                AeraCodeList.Add("Finland                                   ", "+358");
                AeraCodeList.Add("France                                    ", "+33");
                AeraCodeList.Add("French Antilles                           ", "+596");
                AeraCodeList.Add("French Guiana                             ", "+594");

                AeraCodeList.Add("Gabon (Gabonese Republic)                 ", "+241");
                AeraCodeList.Add("Gambia                                    ", "+220");
                AeraCodeList.Add("Georgia                                   ", "+995");
                AeraCodeList.Add("Germany                                   ", "+49");
                AeraCodeList.Add("Ghana                                     ", "+233");
                AeraCodeList.Add("Gibraltar                                 ", "+350");
                AeraCodeList.Add("Greece                                    ", "+30");
                AeraCodeList.Add("Greenland                                 ", "+299");
                AeraCodeList.Add("Grenada/Carricou                          ", "+1473");
                AeraCodeList.Add("Guam                                      ", "+671");
                AeraCodeList.Add("Guatemala                                 ", "+502");
                AeraCodeList.Add("Guinea                                    ", "+224");
                AeraCodeList.Add("Guinea-Bissau                             ", "+245");
                AeraCodeList.Add("Guyana                                    ", "+592");

                AeraCodeList.Add("Haiti                                     ", "+509");
                AeraCodeList.Add("Honduras                                  ", "+504");
                AeraCodeList.Add("Hong Kong                                 ", "+852");
                AeraCodeList.Add("Hungary                                   ", "+36");

                AeraCodeList.Add("Iceland                                   ", "+354");
                AeraCodeList.Add("India                                     ", "+91");
                AeraCodeList.Add("Indonesia                                 ", "+62");
                AeraCodeList.Add("Iran                                      ", "+98");
                AeraCodeList.Add("Iraq                                      ", "+964");
                AeraCodeList.Add("Ireland (Irish Republic Eire)             ", "+353");
                AeraCodeList.Add("Israel                                    ", "+972");
                // +39 is also given to Vatican City further down, just as France's +33 is also
                // given to Monaco. Each of these prefixes maps back to two names.
                AeraCodeList.Add("Italy                                     ", "+39");
                AeraCodeList.Add("Ivory Coast (La Cote d'Ivoire)            ", "+225");

                AeraCodeList.Add("Jamaica                                   ", "+1876");
                AeraCodeList.Add("Japan                                     ", "+81");
                AeraCodeList.Add("Jordan                                    ", "+962");

                AeraCodeList.Add("Kazakhstan                                ", "+7");
                AeraCodeList.Add("Kenya                                     ", "+254");
                // This uses the same +855 prefix as Cambodia above. The two keys are separate
                // entries with one value.
                AeraCodeList.Add("Khmer Republic (Cambodia/Kampuchea)       ", "+855");
                AeraCodeList.Add("Kiribati Republic (Gilbert Islands)       ", "+686");
                AeraCodeList.Add("Korea, Republic of (South Korea)          ", "+82");
                // This is the longest name and ends in a single trailing space, which shows the
                // width every other key is padded to. +850 is given again to North Korea below.
                AeraCodeList.Add("Korea, People's Republic of (North Korea) ", "+850");
                AeraCodeList.Add("Kuwait                                    ", "+965");
                AeraCodeList.Add("Kyrgyz Republic                           ", "+996");

                AeraCodeList.Add("Latvia                                    ", "+371");
                AeraCodeList.Add("Laos                                      ", "+856");
                AeraCodeList.Add("Lebanon                                   ", "+961");
                AeraCodeList.Add("Lesotho                                   ", "+266");
                AeraCodeList.Add("Liberia                                   ", "+231");
                AeraCodeList.Add("Lithuania                                 ", "+370");
                AeraCodeList.Add("Libya                                     ", "+218");
                AeraCodeList.Add("Liechtenstein                             ", "+423");
                AeraCodeList.Add("Luxembourg                                ", "+352");

                AeraCodeList.Add("Macao                                     ", "+853");
                AeraCodeList.Add("Macedonia                                 ", "+389");
                AeraCodeList.Add("Madagascar                                ", "+261");
                AeraCodeList.Add("Malawi                                    ", "+265");
                AeraCodeList.Add("Malaysia                                  ", "+60");
                AeraCodeList.Add("Maldives                                  ", "+960");
                AeraCodeList.Add("Mali                                      ", "+223");
                AeraCodeList.Add("Malta                                     ", "+356");
                AeraCodeList.Add("Marshall Islands                          ", "+692");
                // Martinique shares +596 with French Antilles above, and Mayolte further down
                // shares +269 with Comoros and Mayotte. Each of these pairs gives the same value.
                AeraCodeList.Add("Martinique (French Antilles)              ", "+596");
                AeraCodeList.Add("Mauritania                                ", "+222");
                AeraCodeList.Add("Mauritius                                 ", "+230");
                AeraCodeList.Add("Mayolte                                   ", "+269");
                AeraCodeList.Add("Mexico                                    ", "+52");
                AeraCodeList.Add("Micronesia (F.S. of Polynesia)            ", "+691");
                AeraCodeList.Add("Moldova                                   ", "+373");
                AeraCodeList.Add("Monaco                                    ", "+33");
                AeraCodeList.Add("Mongolia                                  ", "+976");
                AeraCodeList.Add("Montserrat                                ", "+1664");
                AeraCodeList.Add("Morocco                                   ", "+212");
                AeraCodeList.Add("Mozambique                                ", "+258");
                AeraCodeList.Add("Myanmar (former Burma)                    ", "+95");

                AeraCodeList.Add("Namibia (former South-West Africa)        ", "+264");
                AeraCodeList.Add("Nauru                                     ", "+674");
                AeraCodeList.Add("Nepal                                     ", "+977");
                AeraCodeList.Add("Netherlands                               ", "+31");
                AeraCodeList.Add("Netherlands Antilles                      ", "+599");
                AeraCodeList.Add("Nevis                                     ", "+1869");
                AeraCodeList.Add("New Caledonia                             ", "+687");
                AeraCodeList.Add("New Zealand                               ", "+64");
                AeraCodeList.Add("Nicaragua                                 ", "+505");
                AeraCodeList.Add("Niger                                     ", "+227");
                AeraCodeList.Add("Nigeria                                   ", "+234");
                AeraCodeList.Add("Niue                                      ", "+683");
                AeraCodeList.Add("North Korea                               ", "+850");
                // A few entries join the country code and the area code into one prefix, for
                // example "+1670" here. Code that reads the prefix cannot assume it is only the
                // country part.
                AeraCodeList.Add("North Mariana Islands (Saipan)            ", "+1670");
                AeraCodeList.Add("Norway                                    ", "+47");

                AeraCodeList.Add("Oman                                      ", "+968");

                AeraCodeList.Add("Pakistan                                  ", "+92");
                AeraCodeList.Add("Palau                                     ", "+680");
                AeraCodeList.Add("Panama                                    ", "+507");
                AeraCodeList.Add("Papua New Guinea                          ", "+675");
                AeraCodeList.Add("Paraguay                                  ", "+595");
                AeraCodeList.Add("Peru                                      ", "+51");
                AeraCodeList.Add("Philippines                               ", "+63");
                AeraCodeList.Add("Poland                                    ", "+48");
                AeraCodeList.Add("Portugal (includes Azores)                ", "+351");
                AeraCodeList.Add("Puerto Rico                               ", "+1787");

                AeraCodeList.Add("Qatar                                     ", "+974");

                AeraCodeList.Add("Reunion (France)                          ", "+262");
                AeraCodeList.Add("Romania                                   ", "+40");
                AeraCodeList.Add("Russia                                    ", "+7");
                AeraCodeList.Add("Rwanda (Rwandese Republic)                ", "+250");

                AeraCodeList.Add("Saipan                                    ", "+670");
                AeraCodeList.Add("San Marino                                ", "+378");
                AeraCodeList.Add("Sao Tome and Principe                     ", "+239");
                AeraCodeList.Add("Saudi Arabia                              ", "+966");
                AeraCodeList.Add("Senegal                                   ", "+221");
                AeraCodeList.Add("Serbia and Montenegro                     ", "+381");
                AeraCodeList.Add("Seychelles                                ", "+248");
                AeraCodeList.Add("Sierra Leone                              ", "+232");
                AeraCodeList.Add("Singapore                                 ", "+65");
                AeraCodeList.Add("Slovakia                                  ", "+421");
                AeraCodeList.Add("Slovenia                                  ", "+386");
                AeraCodeList.Add("Solomon Islands                           ", "+677");
                AeraCodeList.Add("Somalia                                   ", "+252");
                AeraCodeList.Add("South Africa                              ", "+27");
                AeraCodeList.Add("Spain                                     ", "+34");
                AeraCodeList.Add("Sri Lanka                                 ", "+94");
                AeraCodeList.Add("St. Helena                                ", "+290");
                // This is the same +1869 as Nevis above. Picking either St. Kitts/Nevis or Nevis
                // sets the same prefix.
                AeraCodeList.Add("St. Kitts/Nevis                           ", "+1869");
                AeraCodeList.Add("St. Pierre &(et) Miquelon (France)        ", "+508");
                AeraCodeList.Add("Sudan                                     ", "+249");
                AeraCodeList.Add("Suriname                                  ", "+597");
                AeraCodeList.Add("Swaziland                                 ", "+268");
                AeraCodeList.Add("Sweden                                    ", "+46");
                AeraCodeList.Add("Switzerland                               ", "+41");
                AeraCodeList.Add("Syrian Arab Republic (Syria)              ", "+963");

                AeraCodeList.Add("Tahiti (French Polynesia)                 ", "+689");
                AeraCodeList.Add("Taiwan                                    ", "+886");
                AeraCodeList.Add("Tajikistan                                ", "+7");
                AeraCodeList.Add("Tanzania (includes Zanzibar)              ", "+255");
                AeraCodeList.Add("Thailand                                  ", "+66");
                AeraCodeList.Add("Togo (Togolese Republic)                  ", "+228");
                AeraCodeList.Add("Tokelau                                   ", "+690");
                AeraCodeList.Add("Tonga                                     ", "+676");
                AeraCodeList.Add("Trinidad and Tobago                       ", "+1868");
                AeraCodeList.Add("Tunisia                                   ", "+216");
                AeraCodeList.Add("Turkey                                    ", "+90");
                AeraCodeList.Add("Turkmenistan                              ", "+993");
                AeraCodeList.Add("Tuvalu (Ellice Islands)                   ", "+688");

                AeraCodeList.Add("Uganda                                    ", "+256");
                AeraCodeList.Add("Ukraine                                   ", "+380");
                AeraCodeList.Add("United Arab Emirates                      ", "+971");
                AeraCodeList.Add("United Kingdom                            ", "+44");
                AeraCodeList.Add("Uruguay                                   ", "+598");
                AeraCodeList.Add("USA                                       ", "+1");
                AeraCodeList.Add("Uzbekistan                                ", "+7");

                AeraCodeList.Add("Vanuatu (New Hebrides)                    ", "+678");
                AeraCodeList.Add("Vatican City                              ", "+39");
                AeraCodeList.Add("Venezuela                                 ", "+58");
                AeraCodeList.Add("Viet Nam                                  ", "+84");
                AeraCodeList.Add("Virgin Islands                            ", "+1340");

                AeraCodeList.Add("Wallis and Futuna                         ", "+681");
                AeraCodeList.Add("Western Samoa                             ", "+685");

                AeraCodeList.Add("Yemen (People's Democratic Republic of)   ", "+381");
                AeraCodeList.Add("Yemen Arab Republic (North Yemen)         ", "+967");
                AeraCodeList.Add("Yugoslavia (discontinued)                 ", "+381");

                AeraCodeList.Add("Zaire                                     ", "+243");
                AeraCodeList.Add("Zambia                                    ", "+260");
                AeraCodeList.Add("Zimbabwe                                  ", "+263");

                // Five independent views over the same area-code list, one for each phone number
                // selector. Each keeps its own current selection.
                AreaCodes1 = new CollectionView(AeraCodeList);
                AreaCodes2 = new CollectionView(AeraCodeList);
                AreaCodes3 = new CollectionView(AeraCodeList);
                AreaCodes4 = new CollectionView(AeraCodeList);
                AreaCodes5 = new CollectionView(AeraCodeList);
            }
        }

        /// <summary>
        /// Notifies the UI only when the value actually changes.
        /// </summary>
        public Visibility UserControlGSM_Visibility
        {
            get
            {
                return _userControlGSM_Visibility;
            }
            set
            {
                // Visibility is an enum, so this compares values. Setting Collapsed while
                // Collapsed is already held returns without touching the field or raising a
                // notification.
                if (value != _userControlGSM_Visibility)
                {
                    _userControlGSM_Visibility = value;
                    // nameof ties the notified name to the property name at compile time, so
                    // renaming the property also renames the string that bindings listen for.
                    // Every notifying setter here uses the same pattern.
                    OnPropertyChanged(nameof(UserControlGSM_Visibility));
                }
            }
        }

        /// <summary>
        /// Built on first read, so this getter never returns null until the setter assigns null.
        /// Bindings made before any data is loaded still attach to a real collection.
        /// </summary>
        public ObservableRangeCollection<NetworksDataInfo> ListaNetworks
        {
            get
            {
                // A null field is replaced with a new empty collection on read. After null is
                // assigned through the setter, the setter's notification makes bindings read
                // again. They then receive this fresh collection rather than null, and no second
                // notification is raised for it.
                if (_listaNetworks == null)
                {
                    _listaNetworks = new ObservableRangeCollection<NetworksDataInfo>();
                }
                return _listaNetworks;
            }
            set
            {
                if (_listaNetworks != value)
                {
                    // Replacing the collection raises a change notification for the property.
                    // Items added to the existing collection are reported by the collection
                    // itself.
                    _listaNetworks = value;
                    // ListaNetworksFiltered is not rebuilt here. After a new collection is
                    // assigned, the filtered list keeps the items taken from the old one until
                    // ListaNetworksFilterExec runs again.
                    OnPropertyChanged(nameof(ListaNetworks));
                }
            }
        }

        /// <summary>
        /// Filtered copy of ListaNetworks that the UI shows. It is rebuilt by
        /// ListaNetworksFilterExec, which holds the same item instances rather than copies.
        /// </summary>
        public ObservableCollection<NetworksDataInfo> ListaNetworksFiltered
        {
            get
            {
                // This is created on first read, like ListaNetworks, so ListaNetworksFilterExec
                // can call Clear on it even if nothing has been assigned.
                if (_listaNetworksFiltered == null)
                {
                    _listaNetworksFiltered = new ObservableCollection<NetworksDataInfo>();
                }
                return _listaNetworksFiltered;
            }
            set
            {
                // ObservableCollection does not overload !=, so this is a reference check.
                // Assigning the same instance is ignored, while a different instance holding
                // identical items still raises the notification.
                if (_listaNetworksFiltered != value)
                {
                    // ListaNetworksFilterExec clears and refills whichever instance this property
                    // holds when it runs. A collection assigned here therefore loses its contents
                    // on the next filter run.
                    _listaNetworksFiltered = value;
                    OnPropertyChanged(nameof(ListaNetworksFiltered));
                }
            }
        }

        /// <summary>
        /// Rebuilds ListaNetworksFiltered from ListaNetworks using MccFilter. An empty filter
        /// copies every item. A number of 5 or more characters looks for an exact Plmn match. A
        /// shorter number matches part of the Mcc. Any other text matches part of the Brand, and
        /// only when no Brand matches does it match part of the Operator.
        /// </summary>
        public void ListaNetworksFilterExec()
        {
            // Cleared first so each run starts empty. The Brand-to-Operator fallback below relies
            // on this to see zero matches.
            ListaNetworksFiltered.Clear();
            // A null filter is stored back as an empty string, which raises MccFilter's change
            // notification, and is then treated as no filter.
            if (MccFilter == null)
                MccFilter = "";
            // Only the exact empty string takes this branch. A filter made only of spaces fails
            // uint.TryParse and is searched for as literal spaces in Brand, then Operator. For
            // example, "  " matches only entries containing two spaces in a row.
            if (MccFilter == "")
            {
                // Copies items in ListaNetworks order, one Add at a time. ListaNetworksFiltered is
                // an ObservableCollection, so each Add raises its own collection-changed event and
                // a bound list updates once per item.
                foreach (var item in ListaNetworks)
                {
                    // Adds the item instance itself, so editing a field on an entry shown in the
                    // filtered list changes the same object that ListaNetworks holds.
                    ListaNetworksFiltered.Add(item);
                }
            }
            else
            {
                // Text that does not fit in a uint counts as non-numeric and goes to the Brand and
                // Operator search, for example "99999999999". Result is only used in the exact
                // Plmn comparison.
                if (uint.TryParse(MccFilter, out uint Result) == true)
                {
                    // Numerico
                    if (MccFilter.Length >= 5)
                    {   // Tutti i caratteri

                        // The length test reads the raw text, not Result. So "22201" compares Plmn
                        // with 22201, and "00123" compares it with 123 because parsing drops the
                        // leading zeros. uint.TryParse with its default style also accepts
                        // surrounding white space and a leading sign. A text such as " 2220", with
                        // a leading space, therefore passes the five-character test as well.
                        foreach (var item in ListaNetworks)
                        {
                            // Items with Plmn 0 are skipped here, so a zero value never matches
                            // the numeric search.
                            if (item.Plmn != 0)
                            {
                                // A Plmn shared by several items adds all of them, in list order.
                                // A filter of "00000" parses to 0, and because items with Plmn 0
                                // were skipped above, it gives an empty list.
                                if (item.Plmn == Result)
                                {
                                    ListaNetworksFiltered.Add(item);
                                }
                            }
                        }

                    }
                    else
                    {
                        // Solo MCC

                        foreach (var item in ListaNetworks)
                        {
                            // This is a substring match, not a prefix match. For example, "22"
                            // matches Mcc "222" and also any Mcc that contains "22" elsewhere.
                            // Items with a null Mcc are skipped.
                            if (item.Mcc != null && item.Mcc.Contains(MccFilter, StringComparison.OrdinalIgnoreCase))
                            {
                                // Unlike the Plmn branch, this one searches Mcc with the raw
                                // MccFilter text rather than Result, so a leading zero is kept.
                                // For example, "022" needs those three characters in the Mcc, and
                                // "0" matches every Mcc that has a zero anywhere. A short number
                                // that matches no Mcc leaves the list empty and is not passed on
                                // to the Brand or Operator search.
                                ListaNetworksFiltered.Add(item);
                            }
                        }

                    }
                }
                else
                {
                    // Not Numerico

                    // Brand
                    foreach (var item in ListaNetworks)
                    {
                        // This is a case-insensitive substring match. Items with a null Brand are
                        // skipped.
                        if (item.Brand != null && item.Brand.Contains(MccFilter, StringComparison.OrdinalIgnoreCase))
                        {
                            // Letters, or digits mixed with letters such as "a1", end up here.
                            // Case is ignored, so "ab" and "AB" give the same result.
                            ListaNetworksFiltered.Add(item);
                        }
                    }

                    // Se non trovati Brand, allora Operator
                    if (ListaNetworksFiltered.Count == 0)
                    {
                        // For example, take the filter "xy". If even one Brand contains "xy", only
                        // the Brand matches are shown, even when other items have "xy" in
                        // Operator. If no Brand contains it, every item whose Operator contains
                        // "xy" is shown. The two passes never both add, so no item appears twice.
                        foreach (var item in ListaNetworks)
                        {
                            if (item.Operator != null && item.Operator.Contains(MccFilter, StringComparison.OrdinalIgnoreCase))
                            {
                                // Every branch walks ListaNetworks from start to end, so the
                                // filtered list always keeps the source order.
                                ListaNetworksFiltered.Add(item);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Setting the filter only raises a change notification. It does not run
        /// ListaNetworksFilterExec, so the filtered list stays the same until that method is
        /// called.
        /// </summary>
        public string MccFilter
        {
            get
            {
                return _MccFilter;
            }
            set
            {
                // string != compares text, so assigning an equal string held in a different
                // instance raises nothing. Assigning null over "" does notify.
                // ListaNetworksFilterExec then stores "" back on its next run, which raises a
                // second notification.
                if (_MccFilter != value)
                {
                    _MccFilter = value;
                    OnPropertyChanged(nameof(MccFilter));
                }
            }
        }
        /// <summary>
        /// This value is set from outside. It is not recalculated from ListaNetworks here, so it
        /// can differ from the list's real count.
        /// </summary>
        public int NetworksNumber
        {
            get
            {
                return _NetworksNumber;
            }
            set
            {
                // Assigning the count already held raises nothing; only a different int notifies
                // bindings.
                if (_NetworksNumber != value)
                {
                    _NetworksNumber = value;
                    OnPropertyChanged(nameof(NetworksNumber));
                }
            }
        }

        /// <summary>
        /// These views are plain auto-properties. ComboBoxGSM_Init does not assign any of them, and
        /// their setters raise no change notification. Each one stays null until something assigns
        /// it, and a binding that read it before then keeps showing nothing unless it is evaluated
        /// again.
        /// </summary>
        public CollectionView LogsSeparators { get; set; }
        public CollectionView EventsSeparators { get; set; }
        public CollectionView GraphSeparators { get; set; }
        public CollectionView LogsFiletypes { get; set; }
        public CollectionView EventsFiletypes { get; set; }
        public CollectionView GraphFiletypes { get; set; }
        public CollectionView CommModes { get; set; }
        public CollectionView TempUnitList { get; set; }
        public CollectionView LogsFlowUnitList { get; set; }
        public CollectionView LogsFlowTimebaseList { get; set; }
        public CollectionView LogsUnitsList { get; set; }
        public CollectionView CommPingIntervals { get; set; }
        public CollectionView CommWorkingIntervals { get; set; }
        public CollectionView BTcommWorkingIntervals { get; set; }
        public CollectionView Devices { get; set; }
        public CollectionView BootModes { get; set; }
        public CollectionView BaudRates { get; set; }
        public CollectionView BluetoothScanDurations { get; set; }
        public CollectionView BluetoothScanPeriods { get; set; }
        public CollectionView BluetoothConnectionTimes { get; set; }
        public CollectionView RestoreModes { get; set; }
        public CollectionView DataSyncModes { get; set; }
        public CollectionView ModbusFramePauses { get; set; }
        public CollectionView ModbusFramePausesWr { get; set; }
        /// <summary>
        /// These views are assigned by ComboBoxGSM_Init and stay null until it has run. The setters
        /// do not raise change notifications, so a binding made earlier does not see them.
        /// </summary>
        public CollectionView SMS_SchedulerTypes { get; set; }
        public CollectionView SMS_HourlyIntervals { get; set; }
        public CollectionView SMS_DayOfWeeks { get; set; }
        public CollectionView SMS_DayOfMonths { get; set; }
        public CollectionView SMS_Hours { get; set; }
        /// <summary>
        /// The EMAIL, ELOG and FTP groups mirror the SMS group one for one, giving twenty scheduler
        /// views over five shared lists.
        /// </summary>
        public CollectionView EMAIL_SchedulerTypes { get; set; }
        public CollectionView EMAIL_HourlyIntervals { get; set; }
        public CollectionView EMAIL_DayOfWeeks { get; set; }
        public CollectionView EMAIL_DayOfMonths { get; set; }
        public CollectionView EMAIL_Hours { get; set; }
        public CollectionView ELOG_SchedulerTypes { get; set; }
        public CollectionView ELOG_HourlyIntervals { get; set; }
        public CollectionView ELOG_DayOfWeeks { get; set; }
        public CollectionView ELOG_DayOfMonths { get; set; }
        public CollectionView ELOG_Hours { get; set; }
        public CollectionView FTP_SchedulerTypes { get; set; }
        public CollectionView FTP_HourlyIntervals { get; set; }
        public CollectionView FTP_DayOfWeeks { get; set; }
        public CollectionView FTP_DayOfMonths { get; set; }
        public CollectionView FTP_Hours { get; set; }
        /// <summary>
        /// These views are also created by ComboBoxGSM_Init and are null until then. All five read
        /// the same area-code list.
        /// </summary>
        public CollectionView AreaCodes1 { get; set; }
        public CollectionView AreaCodes2 { get; set; }
        public CollectionView AreaCodes3 { get; set; }
        public CollectionView AreaCodes4 { get; set; }
        public CollectionView AreaCodes5 { get; set; }
        /// <summary>
        /// Raises a notification only when the value actually changes.
        /// </summary>
        public bool FWUpdated
        {
            get { return _fwUpdated; }
            set
            {
                // Setting true twice raises only one notification. To be notified of true a second
                // time, the value has to be set to false in between.
                if (value != _fwUpdated)
                {
                    _fwUpdated = value;
                    OnPropertyChanged(nameof(FWUpdated));
                }
            }
        }
    }
}

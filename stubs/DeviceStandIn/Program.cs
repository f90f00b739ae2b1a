// Device stand-in: plays a flow-meter converter together with its Bluetooth dongle on the device end of
// a serial pseudo-terminal pair (socat). It answers std frames, Modbus RTU (function codes 3, 4, 16, 20)
// and the dongle's AT text commands, all from its own state: the options it was started with and what
// was written to it since. Frames it does not know, or with a wrong CRC, get no answer; a std request it
// refuses gets frame 0x7F with the reason.
//   dotnet DeviceStandIn.dll <port> [--option value]...   (options: see Device's constructor)
using System.IO.Ports;
using System.Text;

new Device(args).Run();

class Device
{
    readonly SerialPort port;
    readonly List<byte> buf = new();
    readonly Dictionary<string, List<string>> opt = new();

    // Converter (std frames). Variables by ID; a read asks for a size (0: as stored).
    Dictionary<uint, byte[]> eeprom = new(), userCopy, factoryCopy;
    readonly Dictionary<uint, byte[]> ram = new(), gsmPar = new(), gsmTest = new(), startEeprom;
    readonly HashSet<uint> readOnly;
    uint errors, btSerial, files;
    bool btBootloader;
    readonly float[] speeds;
    readonly ushort firstPage, lastPage;
    volatile bool streaming;
    ushort lastPageSent;
    Action afterAnswer;                                                // runs once the answer is written
    TimeSpan clockOffset;
    byte testMode, opCode, sleepMode;                                  // sleepMode: GoToSleepMode's status, 1 on
    float testFlow;
    DateTime opEnd;
    readonly double opSeconds;
    readonly byte boardId;
    readonly byte btBoardId;                                           // its Bluetooth/RS485 board's
    readonly byte jumper, certification;                               // EEPROM jumper 1 fitted; certification 1 MID, 0 standard
    bool fwBt;                                                         // the firmware being received is that board's
    SortedDictionary<uint, byte[]> fwBlocks;                           // firmware being received, by address
    uint fwCrc;
    byte[] firmware, fwVersion;                                        // the image stored; version, revision announced
    uint fvDac;
    ushort fvSimulation;
    readonly string[] fvInfo;
    readonly uint[] fvAdc;
    readonly ushort[] fvAds;
    readonly float[] fvRes;
    byte fvStatus;
    DateTime fvTestEnd;
    bool modemOn;                                                      // GSM board connected (GSM configuration mode)
    readonly byte[] modemIp;

    // Modbus: register tables and a data log of logRows hourly rows at a constant flow.
    readonly byte mbAddress;
    readonly int fw, logRows, events;
    readonly float logFlow;
    readonly byte logBattery, logTemperature;                          // tenths of V, deg C of every row
    readonly DateTime logStart;
    readonly ushort[] holding = new ushort[65536], input = new ushort[65536];

    // Bluetooth dongle.
    string dongleName, connectedTo;
    int scanSeconds = 1;
    readonly List<string[]> btDevices;

    public Device(string[] args)
    {
        for (int i = 1; i + 1 < args.Length; i += 2)
        {
            if (!opt.TryGetValue(args[i], out List<string> l)) opt[args[i]] = l = new();
            l.Add(args[i + 1]);
        }
        port = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 100 };
        errors = Num("--errors", 0);                                   // error word, e.g. 0x5
        btSerial = Num("--bt-sn", 0);
        files = Num("--files", 0);                                     // files on the uSD card
        speeds = Floats("--speeds", 10);                               // last 10 speed measures [m/s]
        ushort[] pages = Get("--log-pages", "0,0").Split(',').Select(ushort.Parse).ToArray();
        (firstPage, lastPage) = (pages[0], pages[1]);
        fvInfo = Get("--fv-info", "FV100,01.00,00000001,01/01/2024").Split(',');
        fvAdc = Get("--fv-adc", "0,0,0").Split(',').Select(uint.Parse).ToArray();
        fvAds = Get("--fv-ads", "0,0,0,0").Split(',').Select(ushort.Parse).ToArray();
        fvRes = Floats("--fv-res", 8);                                 // Coil, RL_DC, RL_EC, RL_TC, RH_AC, RH_DC, RH_EC, RH_TC
        mbAddress = (byte)Num("--modbus-address", 1);
        fw = (int)Num("--fw", 308);                                    // firmware number: data log row size
        logRows = (int)Num("--log-rows", 0);
        events = (int)Num("--events", 0);                              // event log: events 0..N-1, hourly from --log-start
        logFlow = Floats("--flow", 1)[0];
        logBattery = (byte)Num("--log-battery", 36);
        logTemperature = (byte)Num("--log-temp", 25);
        logStart = DateTime.Parse(Get("--log-start", "2024-01-01T00:00"));
        dongleName = Get("--dongle-name", "BT_DONGLE");
        btDevices = All("--bt").Select(s => s.Split(',')).ToList();    // ADDRESS,RSSI,NAME
        foreach (var (store, key) in new[] { (eeprom, "--var"), (ram, "--ram"), (gsmPar, "--gsm"), (gsmTest, "--gsm-test") })   // ID=hex bytes
            foreach (string v in All(key))
                store[Convert.ToUInt32(v.Split('=')[0])] = Convert.FromHexString(v.Split('=')[1]);
        ram.TryAdd(12, BitConverter.GetBytes((uint)logRows));          // RAM LOG_LAST_ROW, EVENTS_COUNT: what it holds
        ram.TryAdd(13, BitConverter.GetBytes((ushort)events));
        startEeprom = new(eeprom);
        readOnly = All("--read-only").Select(uint.Parse).ToHashSet();  // EEPROM IDs whose writes are refused
        opSeconds = opt.ContainsKey("--op-seconds") ? Floats("--op-seconds", 1)[0] : 1;   // how long a board operation runs
        boardId = (byte)Num("--board-id", 3);                          // firmware for another board is refused
        btBoardId = (byte)Num("--bt-board-id", 4);
        jumper = (byte)Num("--jumper", 0);
        certification = (byte)Num("--certification", 0);
        foreach (string v in All("--hreg")) holding[ushort.Parse(v.Split('=')[0])] = ushort.Parse(v.Split('=')[1]);   // register=value
        foreach (string v in All("--ireg")) input[ushort.Parse(v.Split('=')[0])] = ushort.Parse(v.Split('=')[1]);
        modemIp = Get("--gsm-ip", "0.0.0.0").Split('.').Select(byte.Parse).ToArray();   // the modem's IP while connected
        if (opt.ContainsKey("--modem"))                                // GSM modem info: PN,SN,FW,IMSI,CCID
            gsmTest[0x122] = Get("--modem", "").Split(',').Zip(new[] { 50, 50, 100, 25, 25 }, Text).SelectMany(b => b).ToArray();
        foreach (string[] n in All("--network").Select(s => s.Split(',')))   // networks it sees: type,long name,short name,MCCMNC,mode
            gsmTest[0x127] = [.. gsmTest.GetValueOrDefault(0x127u, []), .. BitConverter.GetBytes(uint.Parse(n[0])), .. Text(n[1], 20),
                .. Text(n[2], 10), .. Text(n[3], 10), .. BitConverter.GetBytes(uint.Parse(n[4]))];
    }

    static byte[] Text(string s, int n) => Encoding.ASCII.GetBytes(s.PadRight(n, '\0')[..n]);
    string Get(string key, string def) => opt.TryGetValue(key, out List<string> l) ? l[^1] : def;
    IEnumerable<string> All(string key) => opt.TryGetValue(key, out List<string> l) ? l : Enumerable.Empty<string>();
    uint Num(string key, uint def) => opt.ContainsKey(key) ? Convert.ToUInt32(Get(key, ""), Get(key, "").StartsWith("0x") ? 16 : 10) : def;
    float[] Floats(string key, int n) => opt.ContainsKey(key)
        ? Get(key, "").Split(',').Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray()
        : new float[n];

    public void Run()
    {
        port.Open();
        Console.WriteLine("ready");
        byte[] chunk = new byte[4096];
        DateTime last = DateTime.Now;
        while (true)
        {
            int n = 0;
            try { n = port.Read(chunk, 0, chunk.Length); } catch (TimeoutException) { }
            if (n > 0) { buf.AddRange(chunk[..n]); last = DateTime.Now; }
            else if (buf.Count > 0 && DateTime.Now - last > TimeSpan.FromMilliseconds(500)) buf.Clear();
            int used;
            while (buf.Count > 0 && (used = Handle()) > 0) buf.RemoveRange(0, used);
        }
    }

    /// <summary>Bytes taken from the front of buf; 0 while the message is incomplete.</summary>
    int Handle()
    {
        if (buf[0] == 0x55) return buf.Count < 2 ? 0 : buf[1] == 0xAA ? StdFrame() : 1;
        if (buf[0] == mbAddress) return buf.Count < 2 ? 0 : buf[1] is 3 or 4 or 16 or 20 ? ModbusFrame() : 1;
        if (buf[0] is (byte)'+' or (byte)'A' or (byte)'a') return Text();
        return 1;
    }

    void Write(byte[] data) { lock (port) port.Write(data, 0, data.Length); }
    void Write(string text) => Write(Encoding.ASCII.GetBytes(text));

    static ushort Crc16(IList<byte> data, int count)
    {
        ushort crc = 0xFFFF;
        for (int i = 0; i < count; i++)
        {
            crc ^= data[i];
            for (int j = 0; j < 8; j++) crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
        }
        return crc;
    }

    static byte[] WithCrc(List<byte> f)
    {
        ushort crc = Crc16(f, f.Count);
        f.Add((byte)crc);
        f.Add((byte)(crc >> 8));
        return f.ToArray();
    }

    // ---- std frames: 55 AA, type, 0, payload length (2), address (4), payload, CRC16 ----

    int StdFrame()
    {
        if (buf.Count < 10) return 0;
        int len = 12 + (buf[4] | buf[5] << 8);
        if (buf.Count < len) return 0;
        byte[] f = buf.GetRange(0, len).ToArray();
        if (Crc16(f, len - 2) != (f[len - 2] | f[len - 1] << 8)) return len;
        var answer = Std(f[2], BitConverter.ToUInt32(f, 6), f[10..(len - 2)]);
        if (answer is (byte type, uint address, byte[] payload))
            Write(WithCrc([0x55, 0xAA, type, 0, (byte)payload.Length, (byte)(payload.Length >> 8), .. BitConverter.GetBytes(address), .. payload]));
        afterAnswer?.Invoke();
        afterAnswer = null;
        return len;
    }

    (byte, uint, byte[])? Std(byte type, uint id, byte[] p)
    {
        if (btBootloader && type is not (0xBB or 0xCE)) return null;   // the BT board waits for firmware
        switch (type)
        {
            case 0x10: return (0x11, id, Read(eeprom, id, p));                 // ReadEEPROM
            case 0x12:                                                         // WriteEEPROM
                if (readOnly.Contains(id)) return Refuse(id, "Read-only variable");
                eeprom[id] = p; return (0x13, id, []);
            case 0x14: return (0x15, id, Read(ram, id, p));                    // ReadRAM
            case 0x16: return (0x17, id, Bundle(p));                           // ReadVarBundle
            case 0x18: return (0x19, id, Read(gsmPar, id, p));                 // ReadGSMPar
            case 0x1A: gsmPar[id] = p; return (0x1B, id, []);                  // WriteGSMPar
            case 0x1C: return (0x1D, id, Read(gsmTest, id, p));                // ReadGSMTest
            case 0x1E: GsmTestWrite(id, p); return (0x1F, id, []);             // WriteGSMTest
            case 0x20: return (0x21, 0, Clock(DateTime.Now + clockOffset));    // GetTargetDateTime
            case 0x22:                                                         // SetDateTime
                clockOffset = new DateTime(p[6] | p[7] << 8, p[5], p[4], p[2], p[1], p[0]) - DateTime.Now;
                return (0x23, 0, []);
            case 0x24: testMode = 0; opCode = 0; streaming = false; return (0x25, 0, []);   // TargetReset
            case 0x26: return (0x27, 0, []);                                   // EnterSuspendMode
            case 0x28: return Operation(p[0]);
            case 0x2A: return (0x2B, 0, [(byte)(modemOn ? 1 : 0)]);           // GetGSMStatus: busy while connected
            case 0x30: testMode = p[0]; return (0x31, 0, []);                  // TestMode420mA
            case 0x32: return (0x33, 0, [testMode]);                           // GetTestMode420mAStatus
            case 0x34: return (0x35, 0, BitConverter.GetBytes(testFlow));      // Get420mATestFlowLev
            case 0x36:                                                         // Set420mATestFlowLev
                if (testMode == 0) return Refuse(0, "Not in 4-20mA test mode");
                testFlow = BitConverter.ToSingle(p); return (0x37, 0, BitConverter.GetBytes(testFlow));
            case 0x38:                                                         // FirmwareUpdate: version, revision, day, month, year, board id, hw mask, CRC32, length
                if (p[5] != boardId && p[5] != btBoardId && p[5] != 0) return Refuse(0, "Board Id doesn't match");
                fwBt = p[5] == btBoardId; fwVersion = p[..2]; fwCrc = BitConverter.ToUInt32(p, 8); fwBlocks = new(); return (0x39, 0, []);
            case 0x3A: return FirmwareBlock(id, p);
            case (byte)'N': return ((byte)'O', 0, [.. BitConverter.GetBytes(firstPage), .. BitConverter.GetBytes(lastPage)]);
            case 0x4A:                                                         // GetLogFastStart: the range it has, then its raw pages
                ushort from = Math.Max(BitConverter.ToUInt16(p, 0), firstPage), to = Math.Min(BitConverter.ToUInt16(p, 2), lastPage);
                if (p.Length > 4 && p[4] == 1) { streaming = true; afterAnswer = () => Task.Run(() => StreamLog(from, to)); }
                return (0x4B, 0, [.. BitConverter.GetBytes(from), .. BitConverter.GetBytes(to)]);
            case 0x40: return (0x41, 0, Rows(p, logRows, n => [(byte)n, (byte)(n >> 8), .. StdLogRow(n)]));   // GetDataLogLines
            case 0x42: return (0x43, 0, Rows(p, events, EventRow));            // GetEventLogLines
            case 0x4C: streaming = false; return (0x4D, 0, BitConverter.GetBytes(lastPageSent));   // GetLogFastStop
            case 0xAB: sleepMode = p[0]; return (0xAC, 0, []);                 // GoToSleepMode
            case 0xAE: return (0xAF, 0, speeds.SelectMany(BitConverter.GetBytes).ToArray());
            case 0xB3: connectedTo = null; return (0xB4, 0, []);               // ForceCloseBTConn
            case 0xB5 or 0xC6: return ((byte)(type + 1), 0, [jumper]);         // CheckEepromJumper (0xC6: MC406)
            case 0xB7 or 0xC8:                                                 // ResetPowerInterruptInfo (0xC8: MC406): the lost-data record, EEPROM LOST_* 230..236
                for (uint i = 230; i <= 236; i++) eeprom.Remove(i);
                return ((byte)(type + 1), 0, []);
            case 0xB9 or 0xC2 or 0xC4: return ((byte)(type + 1), 0, [certification]);   // CheckCertificationMode (0xC4: MC406)
            case 0xBB: btBootloader = false; return (0xBC, 0, []);             // BtTargetReset
            case 0xBD: btBootloader = true; return (0xBE, 0, []);              // BtBootloaderMode
            case 0xBF: return (0xC0, 0, BitConverter.GetBytes(btSerial));      // GetBTboardSN
            case 0xC1: btSerial = BitConverter.ToUInt32(p); return (0xC2, 0, []);
            case 0xCA: return (0xCB, 0, BitConverter.GetBytes(errors));        // GetTargetErrors
            case 0xCC: errors = 0; return (0xCD, 0, []);                       // ErrorsReset
            case 0xCE: btBootloader = false; connectedTo = null; return (0xCF, 0, []); // ResetCOMBoard
            case 0xE0: return (0xE1, 0, FvInfo());
            case 0xE2: fvDac = BitConverter.ToUInt32(p); return (0xE3, 0, BitConverter.GetBytes(fvDac));   // SetFVdacValue
            case 0xE4: return (0xE5, 0, fvAdc.SelectMany(BitConverter.GetBytes).ToArray());
            case 0xE8: fvSimulation = BitConverter.ToUInt16(p); return (0xE9, 0, BitConverter.GetBytes(fvSimulation));   // SetFVSimulationValue
            case 0xE6: return (0xE7, 0, SensorTest(p[0]));
            case 0xEA: return (0xEB, 0, Ads1115());
            case 0xFF: if (id < files) files--; return (0xFB, id, []);         // FileDelete
            default: return null;
        }
    }

    /// <summary>
    /// RESET_EEprom (288) with key 0x6971 erases the GSM board's parameters and its events; with 0x6981
    /// its data log: the last row, and the saved and unsent counts of the memory info.
    /// </summary>
    void GsmTestWrite(uint id, byte[] p)
    {
        gsmTest[id] = p;
        ushort key = p.Length >= 2 && id == 288 ? BitConverter.ToUInt16(p) : (ushort)0;
        if (key == 0x6971) { gsmPar.Clear(); gsmTest.Remove(0x124); }
        if (key != 0x6981) return;
        gsmTest.Remove(0x125);
        if (gsmTest.TryGetValue(0x126, out byte[] m) && m.Length > 4) Array.Clear(m, 4, m.Length - 4);
    }

    static (byte, uint, byte[]) Refuse(uint id, string reason) => (0x7F, id, Encoding.ASCII.GetBytes(reason));

    static byte[] Clock(DateTime t) => [(byte)t.Second, (byte)t.Minute, (byte)t.Hour, (byte)t.DayOfWeek, (byte)t.Day, (byte)t.Month, (byte)t.Year, (byte)(t.Year >> 8)];

    /// <summary>
    /// A board operation starts on its first request and runs opSeconds; a request for it meanwhile gets
    /// state 1 (running), the first one after that state 0 (done). Its effect takes place at the start.
    /// </summary>
    (byte, uint, byte[])? Operation(byte code)
    {
        if (code is 0 or > 12) return Refuse(0, "Unknown operation");
        if (opCode != 0 && opCode != code) return Refuse(0, "Another operation is running");
        if (opCode == 0)
        {
            opCode = code;
            opEnd = DateTime.Now.AddSeconds(opSeconds);
            switch (code)
            {
                case 1:                                                            // zero find: the flow measured now (RAM FRATE_MS) joins SENSOR_OFFSET (EEPROM 209)
                    eeprom[209] = BitConverter.GetBytes(BitConverter.ToSingle(Read(eeprom, 209, [4, 0])) + BitConverter.ToSingle(Read(ram, 0, [4, 0]))); ram[0] = new byte[4]; break;
                case 2: case 3: case 9: case 10:                                   // accumulator/totalizer reset: RAM PPACC, PNACC, TPACC, TNACC
                    ram[code switch { 2 => 6u, 3 => 7u, 9 => 4u, _ => 5u }] = new byte[4]; break;
                case 4: userCopy = new(eeprom); break;
                case 5: if (userCopy != null) eeprom = new(userCopy); break;
                case 6: if (factoryCopy != null) eeprom = new(factoryCopy); break;
                case 7: factoryCopy = new(eeprom); break;
                case 8: eeprom = new(startEeprom); break;
                case 11: case 12:                                                  // GSM connect/disconnect: the IP is the modem's only while connected
                    modemOn = code == 11;
                    gsmTest[0x123] = (modemOn ? modemIp : new byte[4]).SelectMany(b => BitConverter.GetBytes((uint)b)).ToArray(); break;
            }
        }
        if (DateTime.Now < opEnd) return (0x29, 0, [1]);
        opCode = 0;
        return (0x29, 0, [0]);
    }

    /// <summary>
    /// Blocks are stored by address; an empty one (Address: the image length) ends the image, which must
    /// end with the CRC32 of the rest, the one announced. The stored image's version then runs.
    /// </summary>
    (byte, uint, byte[])? FirmwareBlock(uint address, byte[] p)
    {
        if (fwBlocks == null) return Refuse(address, "No firmware update started");
        if (p.Length > 0) { fwBlocks[address] = p; return (0x3B, address, []); }
        byte[] image = fwBlocks.Values.SelectMany(b => b).ToArray();
        fwBlocks = null;
        uint crc = image.Length < 4 ? 0 : fwBt ? Crc32Mpeg2(image[..^4]) : Crc32(image[..^4]);
        if (image.Length != address || image.Length < 4 || crc != BitConverter.ToUInt32(image, image.Length - 4) || fwCrc != crc)
            return Refuse(address, "CRC error");
        firmware = image;
        if (fwBt) (ram[18], ram[19]) = ([fwVersion[0]], [fwVersion[1]]);   // RAM BT_FW_VER, BT_FW_REV
        else (ram[10], ram[11]) = ([fwVersion[0]], [fwVersion[1]]);        // RAM FW_VER, FW_REV
        return (0x3B, address, []);
    }

    /// <summary>CRC-32 (reflected 0x04C11DB7, init and final xor FFFFFFFF).</summary>
    static uint Crc32(byte[] data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            crc ^= b;
            for (int j = 0; j < 8; j++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        return ~crc;
    }

    /// <summary>The Bluetooth/RS485 board's CRC-32/MPEG-2 (0x04C11DB7 not reflected, init FFFFFFFF, no final xor).</summary>
    static uint Crc32Mpeg2(byte[] data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            crc ^= (uint)b << 24;
            for (int j = 0; j < 8; j++) crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
        }
        return crc;
    }

    /// <summary>Raw log pages from..to until GetLogFastStop: marker DE BC, then 8 rows of 30 bytes.</summary>
    void StreamLog(ushort from, ushort to)
    {
        for (int page = from; page <= to && streaming; page++)
        {
            List<byte> b = [0xDE, 0xBC];
            for (int n = page * 8; n < page * 8 + 8; n++) b.AddRange(StdLogRow(n));
            while (b.Count < 256) b.Add(0xFF);
            Write(b.ToArray());
            lastPageSent = (ushort)page;
        }
    }

    /// <summary>A data log row as a page holds it (see LogRecords.cs); rows past the log read as erased (FF).</summary>
    byte[] StdLogRow(int n)
    {
        if (n >= logRows) return Enumerable.Repeat((byte)0xFF, 30).ToArray();
        DateTime t = logStart.AddHours(n);
        uint time = (uint)(t.Hour | t.Minute << 5 | t.Day << 11 | t.Month << 16 | (t.Year - 2000) << 20 | 4 << 27);
        return [.. BitConverter.GetBytes(time), .. BitConverter.GetBytes(logFlow), .. BitConverter.GetBytes(logFlow * n), .. BitConverter.GetBytes(0f),
            logBattery, logTemperature, 0, 0, .. BitConverter.GetBytes(0f), .. BitConverter.GetBytes(0f), 100, (byte)errors];
    }

    /// <summary>Payload: first row (UInt32), count (UInt16); answer: the 32-byte records of those it holds.</summary>
    static byte[] Rows(byte[] p, int held, Func<int, byte[]> row)
    {
        int first = (int)Math.Min(BitConverter.ToUInt32(p), (uint)held);
        return Enumerable.Range(first, Math.Min(BitConverter.ToUInt16(p, 4), held - first)).SelectMany(row).ToArray();
    }

    /// <summary>Event n: index, time (hour, minute, day, month, year-2000), type, status (log active), errors, firmware, "EVn=n".</summary>
    byte[] EventRow(int n)
    {
        DateTime t = logStart.AddHours(n);
        return [.. BitConverter.GetBytes((uint)n), (byte)t.Hour, (byte)t.Minute, (byte)t.Day, (byte)t.Month, (byte)(t.Year - 2000), (byte)(n % 13), 1,
            .. BitConverter.GetBytes(errors), .. ram.GetValueOrDefault(10u, [1]).Take(1), .. ram.GetValueOrDefault(11u, [0]).Take(1),
            .. Encoding.ASCII.GetBytes($"EV{n}={n}".PadRight(15, '\0'))];
    }

    static byte[] Read(Dictionary<uint, byte[]> store, uint id, byte[] p)
    {
        byte[] v = store.GetValueOrDefault(id, []);
        int size = p.Length >= 2 ? BitConverter.ToUInt16(p) : 0;
        if (size == 0) return v;
        byte[] r = new byte[size];
        Array.Copy(v, r, Math.Min(size, v.Length));
        return r;
    }

    /// <summary>Payload: (ID UInt32, size UInt16) per variable; answer: their values one after another.</summary>
    byte[] Bundle(byte[] p)
    {
        List<byte> r = new();
        for (int i = 0; i + 6 <= p.Length; i += 6)
        {
            uint id = BitConverter.ToUInt32(p, i);
            r.AddRange(Read(eeprom.ContainsKey(id) ? eeprom : ram, id, p[(i + 4)..(i + 6)]));
        }
        return r.ToArray();
    }

    byte[] FvInfo()
    {
        int[] widths = [8, 5, 8, 10];
        return widths.SelectMany((w, i) => Encoding.ASCII.GetBytes(fvInfo[i].PadRight(w)[..w])).ToArray();
    }

    /// <summary>Per channel: raw count, volts (125 uV per count), mA through a 100 ohm shunt.</summary>
    byte[] Ads1115() => fvAds.SelectMany(raw => (byte[])[.. BitConverter.GetBytes(raw),
        .. BitConverter.GetBytes(raw * 0.000125f), .. BitConverter.GetBytes(raw * 0.000125f * 10)]).ToArray();

    /// <summary>Dry/wet test runs 1 s; Ping reports the state, GetResults gives the resistances once done.</summary>
    byte[] SensorTest(byte cmd)
    {
        if (fvStatus == 1 && DateTime.Now >= fvTestEnd) fvStatus = 3;
        if (cmd is 2 or 3) { fvStatus = 1; fvTestEnd = DateTime.Now.AddSeconds(1); }
        if (cmd == 4 && fvStatus == 3) { fvStatus = 0; return fvRes.SelectMany(BitConverter.GetBytes).ToArray(); }
        return [fvStatus];
    }

    // ---- Modbus RTU ----

    int ModbusFrame()
    {
        int len = buf[1] == 16 ? (buf.Count < 7 ? int.MaxValue : 9 + buf[6]) : 8;
        if (buf.Count < len) return 0;
        byte[] f = buf.GetRange(0, len).ToArray();
        if (Crc16(f, len - 2) != (f[len - 2] | f[len - 1] << 8)) return len;
        int start = f[2] << 8 | f[3], count = f[4] << 8 | f[5];
        List<byte> r = [f[0], f[1]];
        if (f[1] != 20 && start + count > 65536) r = [f[0], (byte)(f[1] | 0x80), 2];
        else if (f[1] is 3 or 4)
        {
            ushort[] table = f[1] == 3 ? holding : input;
            r.Add((byte)(count * 2));
            for (int i = 0; i < count; i++) r.AddRange([(byte)(table[start + i] >> 8), (byte)table[start + i]]);
        }
        else if (f[1] == 16)
        {
            for (int i = 0; i < count; i++) holding[start + i] = (ushort)(f[7 + 2 * i] << 8 | f[8 + 2 * i]);
            r.AddRange(f[2..6]);
        }
        else
        {
            byte[] page = LogPage(start * 10);
            r.Add((byte)page.Length);
            r.AddRange(page);
        }
        Write(WithCrc(r));
        return len;
    }

    /// <summary>One FC20 page from row firstRow; rows past the log read as erased (FF).</summary>
    byte[] LogPage(int firstRow)
    {
        int rows = fw < 300 ? 27 : 100, size = fw < 300 ? 19 : fw < 308 ? 20 : 32;
        List<byte> page = new();
        for (int n = firstRow; n < firstRow + rows; n++)
        {
            byte[] row = Enumerable.Repeat((byte)0xFF, 32).ToArray();
            if (n < logRows)
            {
                DateTime t = logStart.AddHours(n);
                byte[] data = [.. BitConverter.GetBytes(logFlow), .. BitConverter.GetBytes(logFlow * n), .. BitConverter.GetBytes(0f),
                    (byte)t.Hour, (byte)t.Minute, (byte)t.Day, (byte)t.Month, (byte)(t.Year - 2000), (byte)(logTemperature + 50), logBattery, (byte)errors,
                    0, 0, .. BitConverter.GetBytes(0f), .. BitConverter.GetBytes(0f), 100, 0];
                row = data;
            }
            page.AddRange(row[..size]);
        }
        return page.ToArray();
    }

    // ---- Bluetooth dongle: commands are echoed, then answered ----

    int Text()
    {
        if (buf[0] == '+')
        {
            if (buf.Count < 3) return 0;
            if (buf[1] != '+' || buf[2] != '+') return 1;
            Write("\r\nOK\r\n");
            return 3;
        }
        int end = buf.FindIndex(b => b == '\r' || b == '\n');
        if (end < 0) return buf.Count > 256 ? buf.Count : 0;
        int len = end + (buf[end] == '\r' && buf.Count > end + 1 && buf[end + 1] == '\n' ? 2 : 1);
        Dongle(Encoding.ASCII.GetString(buf.GetRange(0, end).ToArray()), Encoding.ASCII.GetString(buf.GetRange(0, len).ToArray()));
        return len;
    }

    void Dongle(string cmd, string echo)
    {
        string u = cmd.ToUpperInvariant();
        if (u.StartsWith("AT+LESCAN="))
        {
            Write(echo);
            string found = string.Concat(btDevices.Select(d => $"{d[0]},t2 RSSI:{d[1]}\r\n  NAME:{d[2]}\r\n"));
            Task.Delay(scanSeconds * 1000).ContinueWith(_ => Write(found + "OK\r\n"));
            return;
        }
        if (u.StartsWith("ATD"))
        {
            string address = cmd[3..].Split(',')[0];
            bool inRange = btDevices.Any(d => d[0] == address);
            Write(echo);
            Task.Delay(300).ContinueWith(_ =>
            {
                if (inRange) connectedTo = address;
                Write(inRange ? "\r\nCONNECT TIO\r\n" : "\r\nNO CARRIER\r\n");
            });
            return;
        }
        string reply = "OK";
        if (u == "AT+BNAME?") reply = dongleName + "\r\nOK";
        else if (u.StartsWith("AT+BNAME=")) dongleName = cmd[9..];
        else if (u.StartsWith("AT+LESCANDURATION=")) scanSeconds = int.Parse(cmd[18..]);
        else if (u == "ATH") { reply = connectedTo != null ? "OK" : "ERROR"; connectedTo = null; }
        else if (u is not ("AT" or "AT+RESET" or "AT&W")) reply = "ERROR";
        Write(echo + "\r\n" + reply + "\r\n");
    }
}

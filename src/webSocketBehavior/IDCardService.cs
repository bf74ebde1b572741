/*
 * Serves a WebSocket client that drives an ID card reader through the native reader library: each
 * JSON text message names a Command, and most commands are answered with a JSON object whose
 * Command is the request name plus R and which carries an ErrorCode. Card reads go through Read,
 * which pulls the fields chosen by a bit mask (each ReadNID_ helper sends its own error reply),
 * and SendResponse_ReadCard, which serializes the result and releases the busy flags. State is
 * shared with the rest of the agent through the static global class: mode flags, read options, the
 * selected reader name and sendSuccess. MyTimer, started by SelectReader, pushes ReadingProgressE
 * ticks every 150 ms until sendSuccess turns true or the count reaches 99. Pushed events such as
 * card status, auto select, progress and agent status use names ending in E.
 */
using System;
using System.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;
using RDNIDLib;
using Newtonsoft.Json;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using System.Threading;
using VELTEVIK;

namespace webSocketBehavior
{
    /// <summary>
    /// Command handling runs in OnMessage; the read helpers and the timer report progress through
    /// the instance held in global.gl_serviceIDCard.
    /// </summary>
    class IDCardService : WebSocketBehavior
    {
        #region PrivateVariable

        /// <summary>
        /// Set while a ReadIDCard request is running, so a second ReadIDCard arriving meanwhile
        /// gets no reply; SendResponse_ReadCard clears it whenever it sends a ReadIDCardR, error
        /// replies included.
        /// </summary>
        public bool readerBusy_flag = false;
        /// <summary>
        /// Guards SelectReader against re-entry; each path in that handler that sends a reply
        /// clears it again.
        /// </summary>
        public bool selectBusy_flag = false;
        private string _readerName = null;
        private string _macAddress = null;
        private Boolean _lastState;
        private Boolean _threadStop;
        private int _RetCode = 0;
        /// <summary>
        /// Progress timer started by SelectReader and stopped on read failure, or by its own
        /// callback once global.sendSuccess turns true.
        /// </summary>
        private MyThreading.MyTimer _myTimer = new MyThreading.MyTimer();

        /// <summary>
        /// Bit mask built by SetAutoReadOptions: 1 number, 2 text, 4 photo, 8 SText, 16 AText, the
        /// same bit meanings Read expects.
        /// </summary>
        public int AutoReadOption;
        /// <summary>
        /// Mask for the current ReadIDCard request, rebuilt from zero on each request with the same
        /// bit values as AutoReadOption.
        /// </summary>
        public int ManualReadOption;

        SpringCard.PCSC.SCardReaderList IDS_reader_list;

        /// <summary>
        /// Last percentage sent by OnCardLoadProgress; failure paths resend it with status -1 so
        /// the client's bar stays where it stopped.
        /// </summary>
        public int _Progress;

        public string ReaderName
        {
            get { return _readerName; }
            set { _readerName = value; }
        }
        #endregion

        #region Override
        /// <summary>
        /// This method is called when the WebSocket connection has been successfully established.
        /// </summary>
        protected override void OnOpen()
        {
            // AgentStatus also forces html_Mode to N and Z_Mode to false, so each new connection
            // starts in N mode until the client sends SetAgentMode.
            AgentStatus(1);
            base.OnOpen();

            // Marks a page as connected and turns auto reading on by default for each new
            // connection.
            global.WebpageOnline = true;
            global.Autoread = true;

        }
        /// <summary>
        /// This method is called when the WebSocket connection has been closed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClose(CloseEventArgs e)
        {
            // Reverses the shared flags set in OnOpen.
            _threadStop = true;
            global.WebpageOnline = false;
            global.Autoread = false;

            GC.Collect(); //ทำความสะอาด cache ภาษา .Net
            base.OnClose(e);
        }
        /// <summary>
        /// This method is called when the WebSocket connection closed by an error.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnError(ErrorEventArgs e)
        {
            base.OnError(e);
        }
        /// <summary>
        /// This method is called when the WebSocket client send data.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMessage(MessageEventArgs e)
        {
            // The payload must be JSON text. Each command is tested by its own if, so only the
            // branch with the matching Command runs, and an unknown or missing Command sends no
            // reply.
            var jsonObject = JObject.Parse(e.Data);
            var Message = "";

            if ((string)jsonObject["Command"] == "SetAgentMode")
            {
                // Z mode is granted only when global.ZDDll_Exists is true; otherwise the reply
                // reports N with ErrorCode -1, while html_Mode still records that the page asked
                // for Z.
                if ((string)jsonObject["AgentMode"] == "Z")
                {
                    global.html_Mode = "Z";
                    if (global.ZDDll_Exists)
                    {
                        global.Z_Mode = true;
                        Message = "Z";
                        var response = new { Command = "SetAgentModeR", AgentMode = Message, ErrorCode = 0 };
                        Send(JsonConvert.SerializeObject(response));
                    }
                    else
                    {
                        global.Z_Mode = false;
                        Message = "N";
                        var response = new { Command = "SetAgentModeR", AgentMode = Message, ErrorCode = -1 };
                        Send(JsonConvert.SerializeObject(response));
                    }
                }
                else
                {
                    // Any AgentMode other than Z, a missing one included, selects N mode.
                    global.html_Mode = "N";
                    Message = "N";
                    global.Z_Mode = false;
                    var response = new { Command = "SetAgentModeR", AgentMode = Message, ErrorCode = 0 };
                    Send(JsonConvert.SerializeObject(response));
                }
            }

            //Get Autoread Conditional
            if ((string)jsonObject["Command"] == "GetAutoReadOptions")
            {
                // The Z mode reply adds IDSTextRead; in N mode that field is left out of the JSON
                // entirely.
                object response = null;
                if (!global.Z_Mode)
                    response = new
                    {
                        Command = "GetAutoReadOptionsR",
                        AutoRead = global.Autoread,
                        IDNumberRead = global.IDNumberOption,
                        IDTextRead = global.TextOption,
                        IDPhotoRead = global.PhotoOption,
                        IDATextRead = global.AtextOption,
                        ErrorCode = 0
                    };
                if (global.Z_Mode)
                    response = new
                    {
                        Command = "GetAutoReadOptionsR",
                        AutoRead = global.Autoread,
                        IDNumberRead = global.IDNumberOption,
                        IDTextRead = global.TextOption,
                        IDPhotoRead = global.PhotoOption,
                        IDSTextRead = global.StextOption,
                        IDATextRead = global.AtextOption,
                        ErrorCode = 0
                    };
                Send(JsonConvert.SerializeObject(response));
            }

            //Set Autoread Conditional
            if ((string)jsonObject["Command"] == "SetAutoReadOptions")
            {
                object response = null;

                IDS_reader_list = global.gl_reader_list;

                // The five flags are assigned in order, so if a later one is missing or not a
                // boolean, the earlier ones keep their new values and the -13 reply reports that
                // partly updated state.
                try
                {
                    global.Autoread = (bool)jsonObject["AutoRead"];
                    global.IDNumberOption = (bool)jsonObject["IDNumberRead"];
                    global.TextOption = (bool)jsonObject["IDTextRead"];
                    global.AtextOption = (bool)jsonObject["IDATextRead"];
                    global.PhotoOption = (bool)jsonObject["IDPhotoRead"];

                }
                catch (Exception ex)
                {
                    //ระบบ อาจมีการ Call ซ้ำๆ จะทำให้เกิด ERROR เพราะ Autoread ถูกปิดไปแล้ว
                    if (!global.Z_Mode)
                        response = new
                        {
                            Command = "SetAutoReadOptionsR",
                            AutoRead = global.Autoread,
                            IDNumberRead = global.IDNumberOption,
                            IDTextRead = global.TextOption,
                            IDPhotoRead = global.PhotoOption,
                            IDATextRead = global.AtextOption,
                            ErrorCode = -13
                        };
                    if (global.Z_Mode)
                        response = new
                        {
                            Command = "SetAutoReadOptionsR",
                            AutoRead = global.Autoread,
                            IDNumberRead = global.IDNumberOption,
                            IDTextRead = global.TextOption,
                            IDPhotoRead = global.PhotoOption,
                            IDSTextRead = global.StextOption,
                            IDATextRead = global.AtextOption,
                            ErrorCode = -13
                        };
                    Send(JsonConvert.SerializeObject(response));
                    return;
                }

                try
                {
                    // IDSTextRead is optional: when it is absent or can't be cast, the SText
                    // option falls back to false instead of failing the request.
                    global.StextOption = (bool)jsonObject["IDSTextRead"];
                }
                catch (Exception ex)
                {
                    global.StextOption = false;
                }


                // The mask is rebuilt only when auto read is on; with AutoRead false,
                // AutoReadOption keeps its previous value. Example: number, photo and AText on
                // gives 1 + 4 + 16 = 21.
                if ((bool)jsonObject["AutoRead"] == true)
                {
                    AutoReadOption = 0;
                    if (global.IDNumberOption == true)
                        AutoReadOption += 1;
                    if (global.TextOption == true)
                        AutoReadOption += 2;
                    if (global.PhotoOption == true)
                        AutoReadOption += 4;
                    if (global.StextOption == true)
                        AutoReadOption += 8;
                    if (global.AtextOption == true)
                        AutoReadOption += 16;
                }

                if (!global.Z_Mode)
                    response = new
                    {
                        Command = "SetAutoReadOptionsR",
                        AutoRead = global.Autoread,
                        IDNumberRead = global.IDNumberOption,
                        IDTextRead = global.TextOption,
                        IDPhotoRead = global.PhotoOption,
                        IDATextRead = global.AtextOption,
                        ErrorCode = 0
                    };
                if (global.Z_Mode)
                    response = new
                    {
                        Command = "SetAutoReadOptionsR",
                        AutoRead = global.Autoread,
                        IDNumberRead = global.IDNumberOption,
                        IDTextRead = global.TextOption,
                        IDPhotoRead = global.PhotoOption,
                        IDSTextRead = global.StextOption,
                        IDATextRead = global.AtextOption,
                        ErrorCode = 0
                    };
                Send(JsonConvert.SerializeObject(response));
            }


            if ((string)jsonObject["Command"] == "GetReaderList")
            {
                // The reply's ErrorCode is read from RDDll.ErrorCode right after this call, so it
                // reflects this lookup.
                string[] readerList = RDDll.getReaderListRD(); //Call DLL(RDNIDLib.dll)

                var response = new { Command = "GetReaderListR", ReaderList = readerList, ErrorCode = RDDll.ErrorCode };
                Send(JsonConvert.SerializeObject(response));

            }

            if ((string)jsonObject["Command"] == "SelectReader")
            {
                object response = null;
                // A SelectReader arriving while another is in progress gets no reply at all.
                if (!selectBusy_flag)
                {
                    selectBusy_flag = true;

                    // Selecting is refused with -19 while an automatic read is running.
                    if (!global.autoReading_flag)
                    {
                        IntPtr result;
                        int _RetCode;

                        try
                        {
                            // An empty ReaderName is rejected with -13; a value that fails the
                            // cast also replies -13. Both release the busy flag before returning.
                            global.Global_Readername = (string)jsonObject["ReaderName"];
                            if (global.Global_Readername == "")
                            {
                                response = new { Command = "SelectReaderR", ReaderName = global.Global_Readername, ErrorCode = -13 };
                                selectBusy_flag = false;
                                Send(JsonConvert.SerializeObject(response));
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            response = new { Command = "SelectReaderR", ReaderName = global.Global_Readername, ErrorCode = -13 };
                            Send(JsonConvert.SerializeObject(response));

                            selectBusy_flag = false;
                            return;
                        }
                        // sendSuccess is cleared before the timer starts, so the timer keeps
                        // sending progress ticks until a read reply sets it true again or the
                        // count reaches 99.
                        global.sendSuccess = false;
                        _myTimer.StartTimer();
                        result = RDDll.selectReader(global.Global_Readername); //Call DLL(RDNIDLib.dll)
                        // The native call returns its status as a pointer-sized value; its integer
                        // form is sent back as ErrorCode.
                        _RetCode = (Int32)(result);


                        response = new { Command = "SelectReaderR", ReaderName = global.Global_Readername, ErrorCode = _RetCode };
                        Send(JsonConvert.SerializeObject(response));


                    }
                    else
                    {
                        selectBusy_flag = false;
                        response = new { Command = "SelectReaderR", ReaderName = global.Global_Readername, ErrorCode = -19 };
                        Send(JsonConvert.SerializeObject(response));
                    }
                    selectBusy_flag = false;
                }

            }

            if ((string)jsonObject["Command"] == "ReadIDCard")
            {
                if (!readerBusy_flag)
                {
                    // While an automatic read is running, the flag is released and the request is
                    // dropped without a reply.
                    readerBusy_flag = true;

                    if (!global.autoReading_flag)
                    {

                        // Bits: 1 number, 2 text, 4 photo, 16 AText, with 8 (SText) added below.
                        // Example: IDNumberRead and IDPhotoRead true and the others false gives 1
                        // + 4 = 5.
                        ManualReadOption = 0;

                        try
                        {
                            if ((bool)jsonObject["IDNumberRead"] == true)
                                ManualReadOption += 1;
                            if ((bool)jsonObject["IDTextRead"] == true)
                                ManualReadOption += 2;
                            if ((bool)jsonObject["IDPhotoRead"] == true)
                                ManualReadOption += 4;
                            if ((bool)jsonObject["IDATextRead"] == true)
                                ManualReadOption += 16;
                        }
                        catch (Exception ex)
                        {
                            // These four flags are required; if any is missing or not boolean the
                            // client gets -13, and because the name is ReadIDCardR,
                            // SendResponse_ReadCard also clears readerBusy_flag.
                            SendResponse_ReadCard("ReadIDCardR", "", "", "", null, "", -13);
                            return;
                        }

                        try
                        {
                            // IDSTextRead is optional here too; when absent, the mask simply lacks
                            // bit 8.
                            if ((bool)jsonObject["IDSTextRead"] == true)
                                ManualReadOption += 8;
                        }
                        catch (Exception ex)
                        {
                        }

                        // connectCard's result goes to Read, which takes its error path for any
                        // nonzero value and sends that value back as ErrorCode.
                        _RetCode = RDDll.connectCard();
                        Read("ReadIDCardR", ManualReadOption, _RetCode);
                    }
                    else
                    {
                        readerBusy_flag = false;
                    }
                }
            }

            if ((string)jsonObject["Command"] == "UpdateLicenseFile")
            {
                // The reply carries Getlicensefile's result; the library is closed and reopened on
                // the same file afterwards whatever that result was.
                int licResult = RDDll.Getlicensefile(Application.StartupPath + "\\RDNIDLib.DLW");
                RDDll.CloseNIDLib();
                RDDll.OpenNIDLib(Application.StartupPath + "\\RDNIDLib.DLW");

                var response = new { Command = "UpdateLicenseFileR", ErrorCode = licResult };
                Send(JsonConvert.SerializeObject(response));
            }

            if ((string)jsonObject["Command"] == "GetLicenseInfo")
            {
                string licenseInfo = RDDll.GetLicenseInfoRD();

                var response = new { Command = "GetLicenseInfoR", LicenseInfo = licenseInfo, ErrorCode = RDDll.ErrorCode };
                Send(JsonConvert.SerializeObject(response));
            }

            if ((string)jsonObject["Command"] == "GetSoftwareInfo")
            {
                object response = null;
                // Software info is '#'-joined: library info, then product name and version; Z mode
                // appends a third segment from getSoftwareInfoZD.
                if (!global.Z_Mode)
                    response = new
                    {
                        Command = "GetSoftwareInfoR",
                        SoftwareInfo = RDDll.GetSoftwareInfoRD() + "#" + SoldeTo.Utility.GetProductname() + " " + SoldeTo.Utility.GetProductVersion(),
                        ErrorCode = RDDll.ErrorCode
                    };
                if (global.Z_Mode)
                    response = new
                    {
                        Command = "GetSoftwareInfoR",
                        SoftwareInfo = RDDll.GetSoftwareInfoRD() + "#" + SoldeTo.Utility.GetProductname() + " " + SoldeTo.Utility.GetProductVersion() + "#" + RDDll.getSoftwareInfoZD(),
                        ErrorCode = RDDll.ErrorCode
                    };


                Send(JsonConvert.SerializeObject(response));
            }

            if ((string)jsonObject["Command"] == "GetReaderID")
            {
                // A reader name must already be stored in the shared state, as SelectReader does;
                // before that, the reply is -3 with an empty ID.
                if (global.Global_Readername != null)
                {
                    string readerID = RDDll.GetRidDD();
                    var response = new { Command = "GetReaderIDR", ReaderID = readerID, ErrorCode = RDDll.ErrorCode };
                    Send(JsonConvert.SerializeObject(response));
                }
                else
                {
                    var response = new { Command = "GetReaderIDR", ReaderID = "", ErrorCode = -3 };
                    Send(JsonConvert.SerializeObject(response));
                }
            }

            // The early returns in SetAutoReadOptions, SelectReader and ReadIDCard skip this base
            // call.
            base.OnMessage(e);
        }

        #endregion

        /// <summary>
        /// Reads the card fields chosen by BitOption after connectCard returned connectReturn. A
        /// full successful pass ends with one SendResponse_ReadCard, then disconnect and deselect.
        /// Each ReadNID_ helper sends its own error reply and returns null, so the early returns
        /// below only release the card and reader.
        /// </summary>
        public void Read(string message, int BitOption, int connectReturn)
        {
            string NIDNumber = "";
            string NIDText = "";
            string NIDAText = "";
            byte[] bytesPhoto = null;
            string DataStext = "";

            // _RetCode is also sent as ErrorCode on success, where it is 0.
            _RetCode = connectReturn;
            if (connectReturn == 0)
            {
                NIDNumber = "";
                NIDText = "";
                bytesPhoto = null;


                // An empty mask means nothing was asked for: the card is released, the progress
                // bar is marked failed and the client gets -1002.
                if (BitOption == 0)
                {
                    RDDll.disconnectCard();
                    RDDll.deselectReader();
                    _myTimer.StopTimer();

                    OnCardLoadProgress(_Progress, -1);
                    SendResponse_ReadCard(message, "", "", "", null, "", -1002);
                }
                else
                {
                    // AText takes priority: when bit 16 is set, text and number are cut from the
                    // AText fields rather than read separately.
                    if ((BitOption & 16) != 0)
                    {
                        NIDAText = ReadNID_AText(message);
                        string[] parts = null;
                        if (NIDAText != null)
                        {
                            parts = NIDAText.Split('#');
                        }


                        if ((BitOption & 2) != 0)
                        {
                            if (parts != null)
                            {
                                // Text is the first 23 '#'-separated AText fields joined again;
                                // the split must yield at least 23 parts for Join to accept that
                                // range.
                                NIDText = string.Join("#", parts, 0, 23);
                            }
                        }
                        else
                        {
                            NIDText = "";
                        }

                        if ((BitOption & 1) != 0)
                        {
                            if (parts != null)
                            {
                                // The ID number is the first field of the split record.
                                NIDNumber = parts[0];
                            }
                        }
                        else
                        {
                            NIDNumber = "";
                        }

                        // The error reply was already sent by ReadNID_AText, so only the card and
                        // reader are released here.
                        if (RDDll.ErrorCode != 0 || NIDAText == null)
                        {
                            RDDll.disconnectCard();
                            RDDll.deselectReader();
                            return;
                        }

                    }
                    else if ((BitOption & 2) != 0)
                    {
                        // Without bit 16, the text record also supplies the number through its
                        // first '#' field, so bit 1 triggers no separate read.
                        NIDText = ReadNID_Text(message);
                        string[] parts = null;
                        if (NIDText != null)
                        {
                            parts = NIDText.Split('#');
                        }

                        if ((BitOption & 1) != 0)
                        {
                            if (parts != null)
                            {
                                NIDNumber = parts[0];
                            }
                        }
                        else
                        {
                            NIDNumber = "";
                        }

                        if (RDDll.ErrorCode != 0 || NIDText == null)
                        {
                            RDDll.disconnectCard();
                            RDDll.deselectReader();
                            return;
                        }
                    }
                    else if ((BitOption & 1) != 0)
                    {
                        // The number is read on its own only when neither text bit is set.
                        NIDNumber = ReadNID_Number(message);

                        if (RDDll.ErrorCode != 0 || NIDNumber == null)
                        {
                            RDDll.disconnectCard();
                            RDDll.deselectReader();
                            return;
                        }
                    }

                    if ((BitOption & 4) != 0)
                    {
                        // The photo is always a separate read; SendResponse_ReadCard turns its
                        // bytes into a Base64 string.
                        bytesPhoto = ReadNID_Photo(message);
                        if (RDDll.ErrorCode != 0)
                        {
                            RDDll.disconnectCard();
                            RDDll.deselectReader();
                            return;
                        }
                    }

                    if ((BitOption & 8) != 0)
                    {
                        // SText is read only in Z mode; in N mode bit 8 is ignored and DataStext
                        // stays empty.
                        if (global.Z_Mode)
                        {
                            DataStext = ReadNID_SText(message);
                            if (RDDll.ErrorCode != 0 || DataStext == null)
                            {
                                RDDll.disconnectCard();
                                RDDll.deselectReader();
                                return;
                            }
                        }
                    }

                    // The reply goes out before the card is released; sendSuccess being true lets
                    // the timer callback stop on its next tick.
                    SendResponse_ReadCard(message, NIDNumber, NIDText, NIDAText, bytesPhoto, DataStext, _RetCode);
                    global.sendSuccess = true;
                    RDDll.disconnectCard();
                    RDDll.deselectReader();
                }
            }
            else
            {
                // Connect failed: only the reader is deselected, the timer stops, the bar is
                // marked failed and the nonzero code goes back to the client.
                RDDll.deselectReader();
                _myTimer.StopTimer();

                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, NIDNumber, NIDText, NIDAText, bytesPhoto, DataStext, _RetCode);
            }
        }

        /// <summary>
        /// For each name in commandList that jsObj lacks, calls jsObj.Add. Top-level property names
        /// are gathered into an array sized to jsObj.Count and looked up with Array.IndexOf.
        /// </summary>
        private void check_jsparameter(JObject jsObj, string[] commandList)
        {
            int i = 0;
            string[] _allJsobject = new string[jsObj.Count];
            // The JArray holds only jsObj, so the outer loop below runs once.
            JArray array = new JArray();
            array.Add(jsObj);

            foreach (JObject obj in array.Children<JObject>())
            {
                foreach (JProperty prop in obj.Properties())
                {
                    Console.WriteLine(prop.Name);
                    _allJsobject[i] = prop.Name;
                    i++;

                }
            }

            for (int ii = 0; ii < commandList.Length; ii++)
            {
                if (Array.IndexOf(_allJsobject, commandList[ii]) == -1)
                {
                    jsObj.Add(commandList[ii]);
                }
            }
        }

        /// <summary>
        /// Returns the card number or null. A library error and an empty number both stop the
        /// timer, mark progress failed and send an error reply with RDDll.ErrorCode; in the empty
        /// case that code is 0, so SendResponse_ReadCard also reports 100 and sets sendSuccess.
        /// </summary>
        private string ReadNID_Number(string message)
        {
            string NIDnumber = RDDll.getNIDNumber();
            if (RDDll.ErrorCode != 0)
            {
                _myTimer.StopTimer();
                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, "", "", "", null, "", RDDll.ErrorCode);
                return null;
            }
            else if (NIDnumber != "")
            {
                return NIDnumber;
            }
            else
            {
                _myTimer.StopTimer();
                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, "", "", "", null, "", RDDll.ErrorCode);
                return null;
            }
        }

        /// <summary>
        /// Same pattern as ReadNID_Number, for the text record from GetNIDData that callers split
        /// on '#'.
        /// </summary>
        private string ReadNID_Text(string message)
        {
            string NIDtext = RDDll.GetNIDData();
            if (RDDll.ErrorCode != 0)
            {
                _myTimer.StopTimer();
                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, "", "", "", null, "", RDDll.ErrorCode);
                return null;
            }
            else if (NIDtext != "")
            {
                return NIDtext;
            }
            else
            {
                _myTimer.StopTimer();
                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, "", "", "", null, "", RDDll.ErrorCode);
                return null;
            }
        }

        /// <summary>
        /// Same pattern, except that for the photo a null byte array, not an empty string, counts
        /// as missing.
        /// </summary>
        private byte[] ReadNID_Photo(string message)
        {
            byte[] photo = RDDll.GetNIDPicture();

            if (RDDll.ErrorCode != 0)
            {
                _myTimer.StopTimer();
                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, "", "", "", null, "", RDDll.ErrorCode);
                return null;
            }
            else if (photo != null)
            {
                return photo;
            }
            else
            {
                _myTimer.StopTimer();
                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, "", "", "", null, "", RDDll.ErrorCode);
                return null;
            }
        }

        /// <summary>
        /// Same pattern for the SText record; Read calls it only when Z_Mode is on.
        /// </summary>
        private string ReadNID_SText(string message)
        {
            string stext = RDDll.GetSTextZD();

            if (RDDll.ErrorCode != 0)
            {
                _myTimer.StopTimer();
                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, "", "", "", null, "", RDDll.ErrorCode);
                return null;
            }
            else if (stext != "")
            {
                return stext;
            }
            else
            {
                _myTimer.StopTimer();
                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, "", "", "", null, "", RDDll.ErrorCode);
                return null;
            }
        }

        /// <summary>
        /// Same pattern for the AText record; Read derives text and number from its '#' fields.
        /// </summary>
        private string ReadNID_AText(string message)
        {
            string atext = RDDll.GetAText();

            if (RDDll.ErrorCode != 0)
            {
                _myTimer.StopTimer();
                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, "", "", "", null, "", RDDll.ErrorCode);
                return null;
            }
            else if (atext != "")
            {
                return atext;
            }
            else
            {
                _myTimer.StopTimer();
                OnCardLoadProgress(_Progress, -1);
                SendResponse_ReadCard(message, "", "", "", null, "", RDDll.ErrorCode);
                return null;
            }
        }

        /// <summary>
        /// Pushes a card status event; a Send failure is shown in a message box instead of reaching
        /// the caller.
        /// </summary>
        public void OnCardstatus(string readerName, int Cardstatus)
        {
            try
            {
                var response = new { Command = "CardStatusChangeE", ReaderName = readerName, Cardstatus = Cardstatus };
                Send(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Pushes an auto select event with the same message-box handling of Send failures.
        /// </summary>
        public void onAutoSelectReader(string readerName, int intCardInsert)
        {
            try
            {
                var response = new { Command = "AutoSelectReaderE", ReaderName = readerName, intCardInsert = intCardInsert };
                Send(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Builds the reply used by manual and automatic reads and clears the busy flag that
        /// matches CMDName: readerBusy_flag for ReadIDCardR, global.autoReading_flag for
        /// AutoReadIDCardE; any other name clears neither.
        /// </summary>
        public void SendResponse_ReadCard(string CMDName, string NIDNumber, string NIDText, string NIDAText, byte[] bytesPhoto, string DataStext, int errorCode)
        {
            // Success reports 100 through the shared service instance and sets sendSuccess, so the
            // timer stops on its next tick.
            if (errorCode == 0)
            {
                global.sendSuccess = true;
                global.gl_serviceIDCard.OnCardLoadProgress(100, 0);
            }

            string photo = null;
            if (bytesPhoto != null)
            {
                photo = Convert.ToBase64String(bytesPhoto);
            }
            object response = null;
            // In N mode IDSText is left out of the JSON even if DataStext holds data.
            if (!global.Z_Mode)
                response = new
                {
                    Command = CMDName,
                    IDNumber = NIDNumber,
                    IDText = NIDText,
                    IDAText = NIDAText,
                    IDPhoto = photo,
                    ErrorCode = errorCode
                };
            if (global.Z_Mode)
                response = new
                {
                    Command = CMDName,
                    IDNumber = NIDNumber,
                    IDText = NIDText,
                    IDAText = NIDAText,
                    IDPhoto = photo,
                    IDSText = DataStext,
                    ErrorCode = errorCode
                };

            Send(JsonConvert.SerializeObject(response));

            if (CMDName == "ReadIDCardR")
                readerBusy_flag = false;

            if (CMDName == "AutoReadIDCardE")
            {
                global.autoReading_flag = false;
            }
            if (global.debugFlag)
                Console.WriteLine("SendResponse: Success");
        }

        public void AgentStatus(int status)
        {
            // Mode is forced to N first, so only the first branch below runs and the product name
            // is the fixed agent label plus version.
            global.html_Mode = "N";
            global.Z_Mode = false;
            string _ProductName = "";
            if (!global.Z_Mode)
            {
                _ProductName = "VELTEVIK Agent" + " " + SoldeTo.Utility.GetProductVersion();
            }
            if (global.Z_Mode)
            {
                _ProductName = "VELTEVIK Agent" + " " + SoldeTo.Utility.GetProductVersion();
            }
            var response = new { Command = "AgentStatusE", ProductName = _ProductName, ASTatus = status };
            Send(JsonConvert.SerializeObject(response));
        }

        /// <summary>
        /// Stores the percentage so failure paths can resend it, then pushes ReadingProgressE;
        /// status is 0 for normal ticks and -1 for failure.
        /// </summary>
        public void OnCardLoadProgress(int progress, int status)
        {
            _Progress = progress;
            var response = new { Command = "ReadingProgressE", Progress = progress, ASTatus = status };
            Send(JsonConvert.SerializeObject(response));
            if (global.debugFlag)
                Console.WriteLine("LoadProgress: " + progress.ToString() + "%");
        }
    }

}
namespace MyThreading
{
    /// <summary>
    /// Drives the progress bar: a System.Threading.Timer fires every 150 ms on a thread pool thread
    /// and passes a count starting at 1 to ShowTimerEventFired, which sends it as a percentage
    /// until sendSuccess turns true or the count hits 99.
    /// </summary>
    class MyTimer
    {
        System.Threading.Timer tmrThreadingTimer;
        public bool Stoptime;
        /// <summary>
        /// Tick period in milliseconds; 99 ticks take about 98 × 150 = 14,700 ms after the first,
        /// which fires at once, before progress halts at 99.
        /// </summary>
        int interval = 150;
        /// <summary>
        /// Tick counter used as the progress value; set to 1 on start and 0 on stop.
        /// </summary>
        int i = 1;
        /// <summary>
        /// Iteration counter for the bounded wait at tick 99.
        /// </summary>
        int loopwhile = 0;

        public MyTimer()
        {
        }

        // function StartTimer(); Start timer
        public void StartTimer()
        {
            if (global.debugFlag) Console.WriteLine("StartTimer()");
            Stoptime = false;
            i = 1;
            try
            {
                // The timer is created once and reused; later starts call Change with due time 0,
                // so the first tick fires at once.
                if (tmrThreadingTimer == null)
                {
                    tmrThreadingTimer = new System.Threading.Timer(new System.Threading.TimerCallback(tmrThreadingTimer_TimerCallback), null, 0, interval);
                }
                else
                {
                    tmrThreadingTimer.Change(0, interval);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Message: " + e.Message + "\n\tError type: " + e.GetType().ToString(), "Error starting thread");
            }
        }

        // function StopTimer(); Stop timer
        public void StopTimer()
        {
            i = 0;
            if (global.debugFlag) Console.WriteLine("StopTimer()");
            try
            {
                if (tmrThreadingTimer != null)
                {
                    // Change(-1, -1) is Timeout.Infinite for both, which suspends the timer
                    // without disposing it so StartTimer can resume it.
                    tmrThreadingTimer.Change(-1, -1);
                    Stoptime = true;
                    if (global.debugFlag) Console.WriteLine("Stoptime = true");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Message: " + e.Message + "\n\tError type: " + e.GetType().ToString(), "Error stopping thread");
            }
        }

        // TimerCallback function;  this function is called on every timer interval
        private void tmrThreadingTimer_TimerCallback(object state)
        {
            try
            {
                // The count is passed before incrementing, so ticks report 1, 2, 3 and so on.
                ShowTimerEventFired(i);
                i++;
            }
            catch (Exception e)
            {
                MessageBox.Show("Message: " + e.Message + "\n\tError type: " + e.GetType().ToString(), "Error in TimerCallback");
            }
        }

        private delegate void ShowTimerEventFiredDelegate(int cVal);
        public void ShowTimerEventFired(int cVal)
        {
            try
            {

                // At tick 99 with no reply yet, progress is held at 99, the timer stops, and the
                // callback spins until sendSuccess turns true or 100 checks have passed.
                if (cVal == 99 && global.sendSuccess == false)
                {
                    if (global.debugFlag)
                        Console.WriteLine("cVal=99");
                    
                    global.gl_serviceIDCard.OnCardLoadProgress(cVal, 0);
                    StopTimer();
                    while (global.sendSuccess == false)
                    {
                        if (global.debugFlag)
                            Console.WriteLine("global.sendSuccess=false");
                        // The wait is bounded by counting iterations, not by time; the counter
                        // goes back to 0 only when the bound is reached.
                        if (loopwhile == 100)
                        {
                            loopwhile = 0;
                            break;
                        }
                        loopwhile++;
                    }
                }
                else
                {
                    // Before tick 99, a true sendSuccess stops the timer without sending;
                    // otherwise the count is sent as the percentage. Example: the fifth tick,
                    // about 4 × 150 = 600 ms after start, sends Progress 5.
                    if (global.sendSuccess == true)
                    {
                        StopTimer();
                        if (global.debugFlag)
                            Console.WriteLine("global.sendSuccess=true");
                    }
                    else
                    {
                        global.gl_serviceIDCard.OnCardLoadProgress(cVal, 0);
                        if (global.debugFlag)
                            Console.WriteLine("Progress=" + cVal.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Message: " + e.Message + "\n\tError type: " + e.GetType().ToString(), "Error in ShowTimerEventFired");
            }
        }
    }
}

/*
 * Wraps the native RDNIDWRAPPER.RDNID calls in static methods. Input strings become code page 874
 * byte buffers, fixed-size buffers go to the native side, and zero-terminated results come back as
 * strings. Every public method stores its native return code in the shared ErrorCode field, so
 * callers read it after a method that returns a string, buffer or handle. OpenNIDLib opens the
 * library first. selectReader then keeps a reader handle in mCard, and each card call passes that
 * handle. Select_Reader and connect_card track that state, and the methods here change them only
 * on the native success codes.
 */
using System;
using System.Text;


namespace RDNIDLib
{
    class RDDll
    {
        #region parameter
        /// <summary>
        /// Handle that getNIDLibHandleDD fills in OpenNIDLib, then passed on to attachLibZD.
        /// </summary>
        static IntPtr mNIDLibHandle = IntPtr.Zero;
        /// <summary>
        /// Code from the latest native call made through this class. On success, getReaderListRD
        /// overwrites it with the count of kept reader names instead.
        /// </summary>
        public static int ErrorCode = 0;
        /// <summary>
        /// Reader handle from selectReaderRD, passed to every deselect, connect, disconnect and
        /// card-read call. Its integer value is also copied into ErrorCode, where a value above
        /// zero counts as a selected reader.
        /// </summary>
        public static IntPtr mCard;

        /// <summary>
        /// Set true by selectReader when the handle is above zero, and false by deselectReader on
        /// code 0.
        /// </summary>
        public static bool Select_Reader { get; set; }
        /// <summary>
        /// Set by connectCard and cleared by disconnectCard, each on code 0. selectReader and
        /// GetRidDD read it to decide whether to disconnect first.
        /// </summary>
        public static bool connect_card { get; set; }

        #endregion parameter

        #region private mothod

        /// <summary>
        /// Counts the bytes before the first 0, decodes the whole array with code page 874, then
        /// cuts the string to that count. Code page 874 maps one byte to one character, so the byte
        /// count is also the character count. For example, bytes 0x41 0x42 0x00 give "AB".
        /// </summary>
        static String ByteToString(Byte[] b)
        {
            Encoding tis620 = Encoding.GetEncoding(874);
            int i = 0;
            while (b[i] != 0)
            {
                ++i;
            }

            String str = tis620.GetString(b);
            str = str.Substring(0, i);

            return str;
        }

        /// <summary>
        /// Returns null for null input. Otherwise it encodes the string as UTF-16 and converts
        /// those bytes to code page 874, the form the native calls take for names and paths. No
        /// zero terminator is appended.
        /// </summary>
        static byte[] String2Byte(string s)
        {
            if (s == null) { return null; }
            
            Encoding tis620 = Encoding.GetEncoding(874);
            Encoding utf16 = Encoding.Unicode;

            byte[] uni = utf16.GetBytes(s);
            byte[] dest = Encoding.Convert(utf16, tis620, uni);

            return dest;
        }

        #endregion private mothod

        #region global function
        /// <summary>
        /// Runs only when an RDDll instance is collected. Because all state here is static, the
        /// close affects every caller of this class.
        /// </summary>
        ~RDDll()
        {
            RDNIDWRAPPER.RDNID.closeNIDLibRD();
        }

        /// <summary>
        /// Returns the code of the first call that fails; the calls after it are skipped.
        /// </summary>
        public static int OpenNIDLib(string LICfile)
        {
            // The license path goes to the native side as code page 874 bytes.
            byte[] mFile= String2Byte(LICfile);
            //เรียกใช้ Library 
            int errCode = RDNIDWRAPPER.RDNID.openNIDLibRD(mFile);
            if (errCode == 0)
                errCode= RDNIDWRAPPER.RDNID.getNIDLibHandleDD(ref mNIDLibHandle);
            //attach Lib Zero Driver
            if (errCode == 0 && VELTEVIK.@global.ZDDll_Exists)
            {
                errCode = RDNIDWRAPPER.RDNID.attachLibZD(mNIDLibHandle);
            }

            ErrorCode = errCode;
            return errCode;
        }
        
        /// <summary>
        /// Closes the native library through the same call the finalizer uses, and records its
        /// code.
        /// </summary>
        public static int CloseNIDLib()
        {
            int errCode = RDNIDWRAPPER.RDNID.closeNIDLibRD();
            ErrorCode = errCode;
            return ErrorCode;
        }
        public static string[] getReaderListRD()
        {
            byte[] readerList = new byte[2048];
            int readerListSize = readerList.Length;
            int readerCount = 0;
            int result = RDNIDWRAPPER.RDNID.getReaderListRD(readerList, readerListSize);
            if (result <= 0)
            {
                ErrorCode = result;
                return null;
            }
            else
            {
                string s = ByteToString(readerList);
                string[] slist = (s.Split(';'));
                // Sized for the case where every name passes. readerCount counts the filled slots,
                // and the copy below trims the array to that count.
                string[] newlist0 = new string[slist.Length];

                for (int i = 0; i < slist.Length; i++)
                {
                    foreach (string it in VELTEVIK.@global.WhiteList)
                    {// readername checking
                        if (slist[i].ToLower().Contains(it))
                        {
                            newlist0[readerCount] = slist[i];
                            readerCount = readerCount + 1;
                            // Stops at the first matching entry, so a name that matches several
                            // entries is added only once.
                            break;
                        }
                    }
                }

                string[] newlist = new string[readerCount];
                Array.Copy(newlist0, newlist, readerCount);
                ErrorCode = readerCount;
                return newlist;
            }
        }

        /// <summary>
        /// Returns the raw ';'-separated list with no filtering, or "" when the native result is 0
        /// or less. ErrorCode gets the native result either way.
        /// </summary>
        public static string getReaderListRD2()
        {
            byte[] readerList = new byte[2048];
            int readerListSize = readerList.Length;
            int result = RDNIDWRAPPER.RDNID.getReaderListRD(readerList, readerListSize);
            ErrorCode = result;
            if (result <= 0)
            {
                return "";
            }
            else
            {
                string s = ByteToString(readerList);
                return s;
            }
            
        }
        /// <summary>
        /// Disconnects any connected card first. The returned handle is kept in mCard and cast into
        /// ErrorCode. Above zero sets Select_Reader; zero or below leaves the flag as it was.
        /// </summary>
        public static IntPtr selectReader(string reader)
        {
            if (connect_card)
            {
                disconnectCard();
            }
            byte[] r = String2Byte(reader);
            mCard = RDNIDWRAPPER.RDNID.selectReaderRD(r);
            ErrorCode = (int)mCard;
            if (ErrorCode > 0)
            { Select_Reader = true; }
            return mCard;
        }

        /// <summary>
        /// Releases the reader in mCard. Select_Reader is cleared only on code 0.
        /// </summary>
        public static int deselectReader()
        {
            int errCode = RDNIDWRAPPER.RDNID.deselectReaderRD(mCard);
            ErrorCode = errCode;
            if (ErrorCode == 0)
            { Select_Reader = false; }
            
            return errCode;
        }

        /// <summary>
        /// Connects to the card in the selected reader. connect_card turns true only on code 0.
        /// </summary>
        public static int connectCard()
        {
            int errCode = RDNIDWRAPPER.RDNID.connectCardRD(mCard);
            ErrorCode = errCode;
            if (ErrorCode == 0)
            { connect_card = true; }
            return errCode;
        }
        /// <summary>
        /// connect_card is cleared only on code 0, so a failed disconnect leaves it set.
        /// </summary>
        public static int disconnectCard()
        {
            int errCode = RDNIDWRAPPER.RDNID.disconnectCardRD(mCard);
            ErrorCode = errCode;
            if (ErrorCode == 0)
            { connect_card = false; }
            
            return errCode;
        }

        /// <summary>
        /// Decodes the 30-byte buffer whatever the native code is, so callers must check ErrorCode
        /// to tell a real number from a failed read.
        /// </summary>
        public static string getNIDNumber()
        {
            byte[] pid = new byte[30];
            int errCode = RDNIDWRAPPER.RDNID.getNIDNumberRD(mCard, pid);
            ErrorCode = errCode;

            string mPid = ByteToString(pid);
            return mPid;
        }

        public static string GetNIDData()
        {
            byte[] pText = new byte[1024];

            int errCode = RDNIDWRAPPER.RDNID.getNIDTextRD(mCard, pText, (pText.Length));
            ErrorCode = errCode;

            string pid = ByteToString(pText);
            VELTEVIK.@global.NIDData = pText; // Keep data to Global

            return pid;
        }

        public static string GetAText()
        {
            byte[] AData = new byte[1024];

            // Same flow as GetNIDData, but the text comes from getATextDD.
            int errCode = RDNIDWRAPPER.RDNID.getATextDD(mCard, AData, (AData.Length));
            ErrorCode = errCode;

            string pid = ByteToString(AData);
            VELTEVIK.@global.NIDData = AData; // Keep data to Global


            return pid;
        }

        public static byte[] GetNIDPicture()
        {
            byte[] pPhoto = new byte[5120];
            int pPhotoSize = pPhoto.Length;

            // The native call reports the photo length through pPhotoSize. The method still
            // returns the full 5120-byte buffer, whatever that length is.
            int errCode = RDNIDWRAPPER.RDNID.getNIDPhotoRD(mCard, pPhoto, out pPhotoSize);
            ErrorCode = errCode;

            return pPhoto;
        }

        public static string GetSoftwareInfoRD()
        {
            byte[] pInfo = new byte[1024];

            int errCode = RDNIDWRAPPER.RDNID.getSoftwareInfoRD(pInfo);
            // Decoding happens before the code is stored, so the returned string comes back
            // whether or not the call succeeded. GetLicenseInfoRD works the same way.
            string strInfo = ByteToString(pInfo);
            ErrorCode = errCode;

            return strInfo;

        }

        public static string GetLicenseInfoRD()
        {
            byte[] pInfo = new byte[1024];

            int errCode = RDNIDWRAPPER.RDNID.getLicenseInfoRD(pInfo);
            string strInfo = ByteToString(pInfo);
            ErrorCode = errCode;

            return strInfo;

        }

        public static int Getlicensefile(string pathfile)
        {
            byte[] mpathfile = String2Byte(pathfile);

            // Hands the license file path, as code page 874 bytes, to updateLicenseFileRD.
            int errCode = RDNIDWRAPPER.RDNID.updateLicenseFileRD(mpathfile);
            ErrorCode = errCode;
            return errCode;

        }

        public static string GetRidDD()
        {
            if (!Select_Reader) { selectReader(VELTEVIK.@global.Global_Readername); }
            if (connect_card) { disconnectCard(); }


            string strRid = "";

            byte[] rid = new byte[16];

            int errCode = RDNIDWRAPPER.RDNID.getRidDD(mCard, rid);
            deselectReader();
            // Assigned after deselectReader, which also writes ErrorCode, so the getRidDD code is
            // the one kept.
            ErrorCode = errCode;

            // Hex with no separators. For example, bytes 0A 1B become "0A1B", and 16 bytes always
            // give 32 characters.
            strRid = BitConverter.ToString(rid).Replace("-", string.Empty);

            return strRid;
        }
        public static string getSoftwareInfoZD()
        {
            byte[] pInfo = new byte[1024];

            int errCode = RDNIDWRAPPER.RDNID.getSoftwareInfoZD(pInfo);
            ErrorCode = errCode;

            string strInfo = ByteToString(pInfo);

            return strInfo;
        }
        public static string GetSTextZD()
        {

            byte[] sinfo = String2Byte("STextD");
            byte[] pText = new byte[1024];

            // Sends the fixed tag "STextD" as code page 874 bytes along with the reader handle.
            int errCode = RDNIDWRAPPER.RDNID.getSTextZD(mCard, sinfo, pText);
            ErrorCode = errCode;

            string strInfo = "";
            // The reply is decoded only on code 0, so any failure returns "".
            if (errCode == 0)
            {
                strInfo = ByteToString(pText);
            }

            return strInfo;
        }
        #endregion global function
    }
}

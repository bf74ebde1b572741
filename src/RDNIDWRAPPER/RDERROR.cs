/*
 * Maps the integer codes returned by the native calls to either a symbolic English name or a Thai
 * message, chosen by the Language argument. Codes 0 to -13, -15, -16, -18 and -19 have entries.
 * Any other code, including -14, -17 and every positive value, reaches the default branch and
 * yields "" in both languages.
 */
namespace RDNIDWRAPPER
{
    class RDERROR
    {
        /// <summary>การระบุภาษาของข้อความแสดงข้อผิดพลาด.</summary>
        public enum Language
        {
            /// <summary>แสดงในรูปของ Error code.</summary>
            EN,
            /// <summary>แสดงในรูปของภาษาไทย.</summary>
            TH
        };

        /// <summary>
        /// Both texts are filled for the matched code, then one is picked. A Language value cast
        /// from a number other than EN or TH matches neither if, so the result is also "". For
        /// example, (-3, Language.EN) returns "NID_READER_NOT_FOUND".
        /// </summary>
        public static string getErrorMessage(int ErrorCode, Language language)
        {
            string Show_Text = "";
            string TEXT_TH = "";
            string TEXT_EN = "";

            switch (ErrorCode)
            {
                // 0 is the code that RDDll's open, connect, disconnect and deselect methods treat
                // as success.
                case 0:
                    TEXT_EN = "NID_SUCCESS";
                    TEXT_TH = "ทำางานเสร็จสิ้น";
                    break;
                case -1:
                    TEXT_EN = "NID_INTERNAL_ERROR";
                    TEXT_TH = "เกิดข้อผิดพลาดภายในระบบ";
                    break;
                case -2:
                    TEXT_EN = "NID_INVALID_LICENSE";
                    TEXT_TH = "เครื่องอ่านนี้ใช้ไม่ได้เพราะใบอนุญาตไม่ถูกต้อง";
                    break;
                case -3:
                    TEXT_EN = "NID_READER_NOT_FOUND";
                    TEXT_TH = "ไม่พบเครื่องอ่านบัตร";
                    break;
                case -4:
                    TEXT_EN = "NID_CONNECTION_ERROR";
                    TEXT_TH = "ไม่สามารถติดต่อกับบัตรได้";
                    break;
                case -5:
                    TEXT_EN = "NID_GET_PHOTO_ERROR";
                    TEXT_TH = "ไม่สามารถอ่านรูปภาพถ่ายใบหน้าได้";
                    break;
                case -6:
                    TEXT_EN = "NID_GET_TEXT_ERROR";
                    TEXT_TH = "ไม่สามารถอ่านข้อมูลตัวอักษรได้";
                    break;
                case -7:
                    TEXT_EN = "NID_INVALID_CARD";
                    TEXT_TH = "บัตรที่อ่านไม่ใช่บัตรประชาชน";
                    break;
                case -8:
                    TEXT_EN = "NID_UNKNOWN_CARD_VERSION";
                    TEXT_TH = "ไม่รองรับการใช้งานกับบัตรประชาชนรุ่นนี้";
                    break;
                case -9:
                    TEXT_EN = "NID_DISCONNECTION_ERROR";
                    TEXT_TH = "ไม่สามารถยกเลิกการเชื่อมต่อกับเครื่องอ่านบัตรได้";
                    break;
                case -10:
                    TEXT_EN = "NID_INIT_ERROR";
                    TEXT_TH = "ยังไม่ได้เรียกใชงานฟังก์ชัน OpenLibNID เพื่อเริ่มต้นการทำงานให้กับ Library";
                    break;
                case -11:
                    TEXT_EN = "NID_READER_NOT_SUPPORT";
                    TEXT_TH = "ไม่รองรับการใช้งานกับเครื่องอ่านนี้ หรือ ไม่พบเครื่องอ่านบัตร";
                    break;
                case -12:
                    TEXT_EN = "NID_LICENSE_FILE_ERROR";
                    TEXT_TH = "ไม่พบแฟ้มใบอนุญาตหรือแฟ้มใบอนุญาตเสียหาย";
                    break;
                case -13:
                    // This name contains a space and mixed case, unlike the others, so anything
                    // comparing against it needs this exact string.
                    TEXT_EN = "NID_Parameter Error";
                    TEXT_TH = "พารามิเตอร์ผิดพลาด";
                    break;
                case -15:
                    TEXT_EN = "NID_INTERNET_ERROR";
                    TEXT_TH = "ไม่สามารถติดต่ออินเตอร์เน็ตได้";
                    break;
                case -16:
                    TEXT_EN = "NID_CARD_NOT_FOUND";
                    TEXT_TH = "ไม่พบบัตรที่เครื่องอ่าน";
                    break;
                case -18:
                    TEXT_EN = "NID_LICENSE_UPDATE_ERROR";
                    TEXT_TH = "อัปเดตแฟ้มใบอนุญาติไม่สำเร็จ";
                    break;
                case -19:
                    TEXT_EN = "NID_READER_SELECTION_ERROR";
                    TEXT_TH = "เลือกเครื่องอ่านไม่ได้";
                    break;
                // getReaderListRD stores a positive reader count in ErrorCode, and such values
                // give an empty text here.
                default:
                    break;
            }
            if (language == Language.EN)
                Show_Text = TEXT_EN;
            if (language == Language.TH)
                Show_Text = TEXT_TH;
            return Show_Text;
        }
    }
}

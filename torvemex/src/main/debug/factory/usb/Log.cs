/*
 * Names some indexes into the factory check list. The numbering has gaps: 1, 8, 28 and 32 to 48
 * have no name here.
 */
namespace torvemex.src.main.debug.factory.usb
{
    /// <summary>
    /// 工場検査ログの項目番号 (JsonLog.Check の添字)。CHECKINDEX と同じ並び。
    /// </summary>
    public static class Log
    {
        public const int UID_BT = 0;
        public const int SENSOR = 2;
        public const int PIR = 3;
        public const int BLM_4 = 4;
        public const int BLM_5 = 5;
        public const int ACC = 6;
        public const int PING = 7;
        public const int CHARGE = 9;
        public const int REBOOT = 10;
        public const int RED = 11;
        public const int GREEN = 12;
        public const int BLUE = 13;
        public const int CYAN = 14;
        public const int YELLOW = 15;
        public const int PURPLE = 16;
        public const int WHITE = 17;
        public const int LED_OFF = 18;
        public const int NORMAR_ELSE = 19;
        public const int CYBERGUN_SHUTTER = 20;
        public const int CYBERGUN_NSLEEP = 21;
        public const int SLEEP = 22;
        public const int CYBERGUN_ERROR = 23;
        public const int CYBERGUN_BOOT = 24;
        public const int REVOCERY_EXEC = 25;
        public const int REVOCERY_CHECK = 26;
        public const int BLUETOOTH = 27;
        public const int SERIALNUMBER = 29;
        public const int NORMAL = 30;
        public const int CYBER = 31;
        /// <summary>
        /// FORMAT jumps to 49 after CYBER at 31.
        /// </summary>
        public const int FORMAT = 49;
    }
}

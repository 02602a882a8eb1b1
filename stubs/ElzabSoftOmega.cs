// A stand-in for the printer's driver library: no fiscal printer is attached here, so each call
// writes on the console what the printer would do, from the values it is given, and returns 0
// when done. A machine with the real printer replaces this folder with the maker's library.
using System;
using System.Text;

namespace ElzabSoftOmega
{
    public class ElzabSoftOmega
    {
        // Kept while the program runs: the caller makes a new instance for each request.
        private static int printouts = 0;
        private static int dailyReports = 0;

        static ElzabSoftOmega()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public int _CommunicationInit(int port, int speed, int timeout)
        {
            Console.WriteLine("printer: port " + port + " opened at speed " + speed);
            return 0;
        }

        public int _CommunicationEnd()
        {
            return 0;
        }

        public int _ReceiptNumber(ref int n)
        {
            n = printouts;
            return 0;
        }

        public int _DailyReportNumber(ref int n)
        {
            n = dailyReports;
            return 0;
        }

        public int _pReadDailyCounters(ref int noZ, ref int noR)
        {
            noZ = dailyReports;
            noR = printouts;
            return 0;
        }

        public int _DailyReport(int flag)
        {
            dailyReports++;
            Console.WriteLine("printer: daily report, unconditionally " + flag);
            return 0;
        }

        public int _MonthlyReport(int fiscal, int year, int month)
        {
            Console.WriteLine("printer: monthly report, fiscal " + fiscal + ", " + year + "-" + month);
            return 0;
        }

        public int _NumberReport(int fiscal, int no1, int no2)
        {
            Console.WriteLine("printer: number report, fiscal " + fiscal + ", from " + no1 + " to " + no2);
            return 0;
        }

        public int _PeriodReport(int fiscal, int yy1, int mm1, int dd1, int yy2, int mm2, int dd2)
        {
            Console.WriteLine("printer: period report, fiscal " + fiscal + ", from " + yy1 + "-" + mm1 + "-" + dd1 + " to " + yy2 + "-" + mm2 + "-" + dd2);
            return 0;
        }

        public int _LockedArticlesReport()
        {
            Console.WriteLine("printer: locked articles report");
            return 0;
        }

        public int _NonFiscalPrintoutBegin(int type)
        {
            Console.WriteLine("printer: non-fiscal printout " + type + " begins");
            return 0;
        }

        public int _pNonFiscalPrintoutLine(int lineNo, string text, int attr)
        {
            // Each char of the text holds one Windows-1250 byte.
            Console.WriteLine("printer: line " + lineNo + ": " + Encoding.GetEncoding(1250).GetString(Encoding.Latin1.GetBytes(text)));
            return 0;
        }

        public int _NonFiscalPrintoutEnd()
        {
            printouts++;
            Console.WriteLine("printer: non-fiscal printout " + printouts + " ends");
            return 0;
        }

        public int _ChangeTime(int hour, int minute)
        {
            if (hour < 0 || hour > 23 || minute < 0 || minute > 59)
            {
                return 1;
            }
            Console.WriteLine("printer: time set to " + hour + ":" + minute.ToString("00"));
            return 0;
        }

        public int _OpenDrawer(int n)
        {
            Console.WriteLine("printer: drawer " + n + " opens");
            return 0;
        }
    }
}

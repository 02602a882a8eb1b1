/*
 * Runs printer commands named by a posted parameter string. OtherFunction reads the Function
 * parameter and dispatches to one handler. Each handler checks its own parameters, opens the
 * ElzabSoftOmega link through InitConnection, issues a device call and ends communication. The
 * outcome travels back in a PrintResult whose err is 0 on success, -1 for a bad or missing
 * parameter, or the device's own nonzero code. Status text goes to the shared main.info and is
 * overwritten by later steps, so only the last message of a request remains. OpenDrawer is a
 * separate entry that takes its connection settings from an object rather than the post.
 */
using System;
using ElzabSoftOmega;
using printReceipt;
using rest;

namespace meraSerwer
{
    class other
    {
        public PrintResult OtherFunction(string post)
        {
            // All three result fields start at 0, so a counter that a handler does not fill reads
            // 0.
            PrintResult printResult = new PrintResult();

            printResult.err = printResult.lastNoReceipt = printResult.lastNoDay = 0;
            ElzabSoftOmega.ElzabSoftOmega mera = new ElzabSoftOmega.ElzabSoftOmega();
            string function = server.GetParam(post, "Function");

            switch (function)
            {
                case "CommunicationInit":
                    // This case only tests the link: communication is opened and then ended, with
                    // no device command between, whatever InitConnection returned.
                    printResult = InitConnection(post, mera, printResult);
                    mera._CommunicationEnd();
                    break;
                case "ReceiptNumber":
                    printResult = ReceiptNumber(post, mera, printResult);
                    break;
                case "InvoiceNumber":
                    printResult = InvoiceNumber(post, mera, printResult);
                    break;
                case "DailyReport":
                    printResult = DailyReport(post, mera, printResult);
                    break;
                case "PeriodReport":
                    printResult = PeriodReport(post, mera, printResult);
                    break;
                case "LockedArticlesReport":
                    printResult = LockedArticlesReport(post, mera, printResult);
                    break;
                case "MonthlyReport":
                    printResult = MonthlyReport(post, mera, printResult);
                    break;
                case "NumberReport":
                    printResult = NumberReport(post, mera, printResult);
                    break;
                case "DailyReportNumber":
                    printResult = DailyReportNumber(post, mera, printResult);
                    break;
                case "KP":
                    printResult = KP(post, mera, printResult);
                    break;
                case "KW":
                    printResult = KW(post, mera, printResult);
                    break;
                case "SetTime":
                    printResult = SetTime(post, mera, printResult);
                    break;
                default:
                    // A missing or unknown Function value lands here, and no device call is made.
                    printResult.err = -1;
                    main.info = "incorect value in Function parameter";
                    break;
                    
            }
            // On success this message replaces any text a handler wrote; on failure the handler's
            // message is kept.
            if(printResult.err == 0)
            {
                main.info = "Function: " + function + " has been done successful";
            }
                return printResult;
        }

        private PrintResult DailyReport(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            // Unconditionally must parse as an int, and the device receives that integer.
            string unconditionally = GetParam(post, "Unconditionally", false, pr);
            // Parameters are checked before the port is opened, so a bad parameter never reaches
            // the device.
            if (pr.err != 0) return pr;
            pr = InitConnection(post, mera, pr);
            if (pr.err == 0)
            {
                pr.err = mera._DailyReport(Convert.ToInt32(unconditionally));
                // Communication is ended only after a successful init, and the report's own return
                // code stays in err.
                mera._CommunicationEnd();
            }
            return pr;
        }

        private PrintResult MonthlyReport(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            // The parameters are checked in order, and the first failure returns at once with
            // main.info naming that parameter.
            string fiscal = GetParam(post, "Fiscal", false, pr);
            if (pr.err != 0) return pr;
            string year = GetParam(post, "Year", false, pr);
            if (pr.err != 0) return pr;
            string month = GetParam(post, "Month", false, pr);
            if (pr.err != 0) return pr;
            pr = InitConnection(post, mera, pr);
            if (pr.err == 0)
            {
                // These strings already passed GetParam's integer check, so the conversions repeat
                // a parse that has succeeded.
                pr.err = mera._MonthlyReport(Convert.ToInt32(fiscal), Convert.ToInt32(year), Convert.ToInt32(month));
                mera._CommunicationEnd();
            }
            return pr;
        }

        private PrintResult NumberReport(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            string fiscal = GetParam(post, "Fiscal", false, pr);
            if (pr.err != 0) return pr;
            string no1 = GetParam(post, "No1", false, pr);
            if (pr.err != 0) return pr;
            string no2 = GetParam(post, "No2", false, pr);
            if (pr.err != 0) return pr;
            pr = InitConnection(post, mera, pr);
            if (pr.err == 0)
            {
                // No1 and No2 are passed as given; no order between them is checked here.
                pr.err = mera._NumberReport(Convert.ToInt32(fiscal), Convert.ToInt32(no1), Convert.ToInt32(no2));
                mera._CommunicationEnd();
            }
            return pr;
        }
        private PrintResult LockedArticlesReport(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            // Only the connection parameters are needed.
            pr = InitConnection(post, mera, pr);
            if (pr.err == 0)
            {
                pr.err = mera._LockedArticlesReport();
                mera._CommunicationEnd();
            }
            return pr;
        }
        private PrintResult PeriodReport(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            string fiscal = GetParam(post, "Fiscal", false, pr);
            if (pr.err != 0) return pr;
            string yy1 = GetParam(post, "yy1", false, pr);
            if (pr.err != 0) return pr;
            string mm1 = GetParam(post, "mm1", false, pr);
            if (pr.err != 0) return pr;
            string dd1 = GetParam(post, "dd1", false, pr);
            if (pr.err != 0) return pr;
            string yy2 = GetParam(post, "yy2", false, pr);
            if (pr.err != 0) return pr;
            string mm2 = GetParam(post, "mm2", false, pr);
            if (pr.err != 0) return pr;
            string dd2 = GetParam(post, "dd2", false, pr);
            if (pr.err != 0) return pr;
            pr = InitConnection(post, mera, pr);
            if (pr.err == 0)
            {
                // The values go in as fiscal flag, start year, month and day, then end year, month
                // and day; the dates are not checked for validity here.
                pr.err = mera._PeriodReport(Convert.ToInt32(fiscal), Convert.ToInt32(yy1), Convert.ToInt32(mm1), Convert.ToInt32(dd1), Convert.ToInt32(yy2), Convert.ToInt32(mm2), Convert.ToInt32(dd2));
                mera._CommunicationEnd();
            }
            return pr;
        }
        private PrintResult ReceiptNumber(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            int noRec = 0;
            pr = InitConnection(post, mera, pr);
            if (pr.err == 0)
            {
                pr.err = mera._ReceiptNumber(ref noRec);
                // noRec is copied only when the call succeeds, so a failure leaves the 0 set by
                // OtherFunction.
                if (pr.err == 0) pr.lastNoReceipt = noRec;
                mera._CommunicationEnd();
            }
            return pr;
        }
        private PrintResult InvoiceNumber(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            pr = InitConnection(post, mera, pr);
            if (pr.err == 0)
            {
                int noZ = 0,
                noR = 0; 
                // The second counter is the one reported in lastNoReceipt.
                pr.err = mera._pReadDailyCounters(ref noZ, ref noR);
                if (pr.err == 0)
                {
                    pr.lastNoReceipt = noR;
                }
                mera._CommunicationEnd();

            }
            return pr;
        }

        private PrintResult DailyReportNumber(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            int noDay = 0;
            pr = InitConnection(post, mera, pr);
            if (pr.err == 0)
            {
                pr.err = mera._DailyReportNumber(ref noDay);
                // As with the receipt number, lastNoDay changes only on a successful read.
                if (pr.err == 0) pr.lastNoDay = noDay;
                mera._CommunicationEnd();
            }
            return pr;
        }



        /// <summary>
        /// Reads PortNo, Speed and Timeout from the post and opens the device link. A missing value
        /// returns err -1, a device refusal returns the device code, and success returns err 0.
        /// After a successful return the caller must call _CommunicationEnd.
        /// </summary>
        private PrintResult InitConnection(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            string noParam = server.GetParam(post, "PortNo");
            if (String.IsNullOrEmpty(noParam))
            {
                pr.err = -1; main.info = "no parameter: PortNo";
                return pr;
            }
            string speed = server.GetParam(post, "Speed");
            if (String.IsNullOrEmpty(speed))
            {
                pr.err = -1;
                main.info = "no parameter: Speed";
                return pr;
            }
            string timeout = server.GetParam(post, "Timeout");
            if (String.IsNullOrEmpty(timeout))
            {
                    pr.err = -1; pr.lastNoReceipt = 0;
                    main.info = "no parameter: Timeout";
                    return pr;
            }

            // A non-numeric value and any exception thrown by the device call both end in this
            // catch and are reported as a format error.
            try
            {
                int init = mera._CommunicationInit(Convert.ToInt32(noParam), Convert.ToInt32(speed), Convert.ToInt32(timeout));
                if (init != 0)
                {
                    pr.err = init;
                    main.info = "printer error: " + init;
                    return pr;
                }
            }
            catch
            {
                pr.err = -1;
                main.info = "Incorect format of parameters: PortNo, Speed, Timeout";
                return pr;
            }

            // err is set explicitly, so success returns 0 even if the incoming result carried an
            // earlier value.
            pr.err = 0;
            return pr;

        }

        private PrintResult KP(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            string noKP, textKP, valueKP, nameOfCashierKP;
            // These four are text parameters: only emptiness is checked, so any content is
            // accepted.
            noKP = GetParam(post, "noKP", true, pr);
            if (pr.err != 0) return pr;
            textKP = GetParam(post, "textKP", true, pr);
            if (pr.err != 0) return pr;
            valueKP = GetParam(post, "valueKP", true, pr);
            if (pr.err != 0) return pr;
            nameOfCashierKP = GetParam(post, "nameOfCashierKP", true, pr);
            if (pr.err != 0) return pr;

            pr = InitConnection(post, mera, pr);
            // On a failed init this handler returns without calling _CommunicationEnd.
            if (pr.err != 0) return pr;

            // The first error stops the remaining lines and reaches the caller; the printout is
            // still closed.
            pr.err = mera._NonFiscalPrintoutBegin(51);
            if (pr.err == 0) pr.err = mera._pNonFiscalPrintoutLine(10, "KP/" + noKP, 1);
            // The fixed label and the caller's text are each passed through
            // server.UnicodeToWin1250; the number, value and cashier lines are sent as received.
            if (pr.err == 0) pr.err = mera._pNonFiscalPrintoutLine(20, server.UnicodeToWin1250("WPŁATA - ") + server.UnicodeToWin1250(textKP), 1);
            if (pr.err == 0) pr.err = mera._pNonFiscalPrintoutLine(40, valueKP, 1);
            if (pr.err == 0) pr.err = mera._pNonFiscalPrintoutLine(60, nameOfCashierKP, 1);
            if (pr.err == 0) pr.err = mera._pNonFiscalPrintoutLine(70, " ", 1);
            int end = mera._NonFiscalPrintoutEnd();
            // The end code is kept only when every earlier call succeeded. For example, if
            // printing the value line returned 5, err stays 5 whatever _NonFiscalPrintoutEnd
            // returns.
            if (pr.err == 0) pr.err = end;
            mera._CommunicationEnd();
            return pr;
        }
        /// <summary>
        /// Follows KP step for step, with KW-prefixed parameters, the KW/ number prefix and a
        /// different label.
        /// </summary>
        private PrintResult KW(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            string noKW, textKW, valueKW, nameOfCashierKW;
            noKW = GetParam(post, "noKW", true, pr);
            if (pr.err != 0) return pr;
            textKW = GetParam(post, "textKW", true, pr);
            if (pr.err != 0) return pr;
            valueKW = GetParam(post, "valueKW", true, pr);
            if (pr.err != 0) return pr;
            nameOfCashierKW = GetParam(post, "nameOfCashierKW", true, pr);
            if (pr.err != 0) return pr;

            pr = InitConnection(post, mera, pr);
            if (pr.err != 0) return pr;

            pr.err = mera._NonFiscalPrintoutBegin(51);
            if (pr.err == 0) pr.err = mera._pNonFiscalPrintoutLine(10, "KW/" + noKW, 1);
            if (pr.err == 0) pr.err = mera._pNonFiscalPrintoutLine(20, server.UnicodeToWin1250("WYPŁATA - ") + server.UnicodeToWin1250(textKW), 1);
            if (pr.err == 0) pr.err = mera._pNonFiscalPrintoutLine(40, valueKW, 1);
            if (pr.err == 0) pr.err = mera._pNonFiscalPrintoutLine(60, nameOfCashierKW, 1);
            if (pr.err == 0) pr.err = mera._pNonFiscalPrintoutLine(70, " ", 1);
            int end = mera._NonFiscalPrintoutEnd();
            if (pr.err == 0) pr.err = end;
            mera._CommunicationEnd();
            return pr;
        }

        private PrintResult SetTime(string post, ElzabSoftOmega.ElzabSoftOmega mera, PrintResult pr)
        {
            string hour = GetParam(post, "Hour", false, pr);
            if (pr.err != 0) return pr;
            string minute = GetParam(post, "Minute", false, pr);
            if (pr.err != 0) return pr;
            pr = InitConnection(post, mera, pr);
            if (pr.err == 0)
            {
                // Hour and minute go to the device as integers; their ranges are not checked here.
                pr.err = mera._ChangeTime(Convert.ToInt32(hour), Convert.ToInt32(minute));
                mera._CommunicationEnd();
            }
            return pr;
        }

        /// <summary>
        /// Port, speed and timeout come from conn rather than the post, so InitConnection's checks
        /// and main.info messages do not apply here. A failed init returns its device code at once.
        /// </summary>
        public PrintResult OpenDrawer(Connection conn, OpenDrawer o)
        {
            PrintResult pr = new PrintResult();
            ElzabSoftOmega.ElzabSoftOmega mera = new ElzabSoftOmega.ElzabSoftOmega();
            pr.err = mera._CommunicationInit(conn.comNo, conn.speed, conn.timeout);
            if (pr.err != 0) return pr;
            pr.err = mera._OpenDrawer(o.drawerNumber);
            // The drawer call's code stays in err, and communication is ended either way.
            mera._CommunicationEnd();
            return pr;
        }

        /// <summary>
        /// Checks one posted parameter. When strParam is true the value must be non-empty;
        /// otherwise it must convert to an int. On failure it sets pr.err to -1, writes a message
        /// naming the parameter to main.info and returns null. On success it returns the raw string
        /// and leaves pr unchanged.
        /// </summary>
        private String GetParam(string post, string param, bool strParam, PrintResult pr)
        {
            string val = server.GetParam(post, param);
            if (strParam)
            {
                if (String.IsNullOrEmpty(val))
                {
                    pr.err = -1;
                    main.info = "the value of parameter: " + param + " is empty";
                    return null;
                }
            }
            else
            {
                try
                {
                    // An empty string fails this check, but a null one passes, because
                    // Convert.ToInt32 returns 0 for null; the handler then sends 0 to the device.
                    Convert.ToInt32(val);
                }
                catch
                {
                    pr.err = -1;
                    main.info = "incorect value in parameter: " + param;
                    return null;
                }
            }
            return val;
        }

    }
}

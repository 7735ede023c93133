/*
 * Drives a scripted self-test of check printing. The operator picks a group of scenarios or a
 * single one from selection menus. Each scenario signs in a server, opens a table when it is given
 * a table number, then replays a list of step names through the same command handlers the terminal
 * uses for ordering items, payments, prints, voids and reprints. Every time a step leaves a filled
 * QuebecSRM.ACTUAL_SRM_DATA, that object is added to mPrintedList, and SRM_RunTest then compares
 * the captures in order with the expected SRM_Print_Results the scenario supplies. mCheckNumber
 * and mCheckNumbers carry check numbers from the step that opens or pays a check to later steps
 * such as ADJUST, PICKUP and ADD_CHECK.
 */
using Calcs = Elmetor.PosCore.Checks.CheckCalculation;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;


using Elmetor.Ops.Common;
using Elmetor.Ops.State;
using Elmetor.Ops.Input;
using Elmetor.Ops.Operations;
using Elmetor.Portability;
using Elmetor.Ops.CommandHandlers;
using Elmetor.LES.MWS.Utils;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Used for development and bug testing
    /// </summary>
    internal class CmdDevBririnia : CommandHandlerBase
    {
        /// <summary>
        /// Menu item object numbers that the step names M1 to M21 order through SRM_AddMenuItem.
        /// Configure overwrites every one of them from AppSettings, and SRM_Go calls Configure
        /// before its first menu, so these initial values never reach a step.
        /// </summary>
        int SRM_M1 = 60001;
        int SRM_M2 = 60006;
        int SRM_M3 = 60010;
        int SRM_M4 = 60018;
        int SRM_M5 = 60018;
        int SRM_M6 = 60018;
        int SRM_M7 = 60018;
        int SRM_M8 = 60018;
        int SRM_M9 = 60018;
        int SRM_M10 = 60018;
        int SRM_M11 = 60001;
        int SRM_M12 = 60006;
        int SRM_M13 = 60010;
        int SRM_M14 = 60018;
        int SRM_M15 = 60001;
        int SRM_M16 = 60018;
        int SRM_M17 = 60018;
        int SRM_M18 = 60018;
        int SRM_M19 = 60018;
        int SRM_M20 = 60018;
        int SRM_M21 = 60018;
        /// <summary>
        /// Tender media object numbers run by the PRINT and SERVICE steps through
        /// SRM_Print_Service.
        /// </summary>
        int SRM_PRINT = 50;
        int SRM_SERVICE = 49;
        /// <summary>
        /// Payment object numbers. CASH, CASH_5CENTS, DEBIT and PACKAGE all go through
        /// CashLikePayment with the same "Cash:Cash" argument, so only the object number chosen
        /// here tells them apart.
        /// </summary>
        int SRM_CASH = 2;
        int SRM_CASH5 = 2;
        int SRM_GIFT = 2;
        int SRM_VISA = 3;
        int SRM_MCARD = 3;
        int SRM_DEBIT = 2;
        int SRM_PACKAGE = 2;
        /// <summary>
        /// Discount object numbers that DISCOUNT_50 and DISCOUNT_100 pass to SRM_Discount.
        /// </summary>
        int SRM_DISCOUNT_50 = 1;
        int SRM_DISCOUNT_100 = 1;
        /// <summary>
        /// Each scenario passes one of these ids to SRM_RunTest, which signs that employee in, or
        /// signs out whoever is there and signs this id in.
        /// </summary>
        long SRM_JEAN_ID = 111;  // Server id for the test
        long SRM_MARC_ID = 222;  // Server id for the test
        long SRM_MANAGER_ID = 333;  // Server id for the test

        /// <summary>
        /// Both are passed unchanged to every SRM_Print_Results.Compare call. Configure reads them
        /// from AppSettings with a default of 0.
        /// </summary>
        long IgnoreServerName;
        long IgnoreTaxes;
        /// <summary>
        /// True only while RunAllCounter or RunAllTable runs. SRM_RunTest checks it to skip the
        /// per-scenario "passed" message, so a group run only shows errors.
        /// </summary>
        bool mGroupTest;
        /// <summary>
        /// The check number that ADJUST and PICKUP act on. SRM_RunTest sets it to 0, and SRM_Table,
        /// SRM_BeginCheck or the first CashLikePayment of the scenario sets it again.
        /// </summary>
        int mCheckNumber;

        /// <summary>
        /// Returning true lets the command start with nobody signed in, because SRM_RunTest signs
        /// in the scenario's own server.
        /// </summary>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// Allowed with no open transaction, since each scenario opens its own check.
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// No extra condition is checked here, so the command is always allowed to run.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            NumberRequestExtensibility req = new NumberRequestExtensibility();
            req.Init(OP.Text, OpsText.ETitlesIds.DevBririnia, OpsText.EPromptsIds.DevBririnia);
            // The command's result is whatever SRM_Go returns. It is Cancelled when the top menu
            // is dismissed and Success when an entry outside 1 to 4 is picked.
            return SRM_Go();
        }

        /// <summary>
        /// Reads every object number, server id and ignore flag from AppSettings.GetInstance(),
        /// using the second argument when a key is absent. For example, with no "SRM_M4" key the M4
        /// step orders item 60001. This must run before any step, and SRM_Go calls it first for
        /// that reason.
        /// </summary>
        void Configure()
        {
            AppSettings settings = AppSettings.GetInstance();

            SRM_M1 = settings.GetValue("SRM_M1", 60001);
            SRM_M2 = settings.GetValue("SRM_M2", 60001);
            SRM_M3 = settings.GetValue("SRM_M3", 60001);
            SRM_M4 = settings.GetValue("SRM_M4", 60001);
            SRM_M5 = settings.GetValue("SRM_M5", 60001);
            SRM_M6 = settings.GetValue("SRM_M6", 60001);
            SRM_M7 = settings.GetValue("SRM_M7", 60001);
            SRM_M8 = settings.GetValue("SRM_M8", 60001);
            SRM_M9 = settings.GetValue("SRM_M9", 60001);
            SRM_M10 = settings.GetValue("SRM_M10", 60001);
            SRM_M11 = settings.GetValue("SRM_M11", 60001);
            SRM_M12 = settings.GetValue("SRM_M12", 60001);
            SRM_M13 = settings.GetValue("SRM_M13", 60001);
            SRM_M14 = settings.GetValue("SRM_M14", 60001);
            SRM_M15 = settings.GetValue("SRM_M15", 60001);
            SRM_M16 = settings.GetValue("SRM_M16", 60001);
            SRM_M17 = settings.GetValue("SRM_M17", 60001);
            SRM_M18 = settings.GetValue("SRM_M18", 60001);
            SRM_M19 = settings.GetValue("SRM_M19", 60001);
            SRM_M20 = settings.GetValue("SRM_M20", 60001);
            SRM_M21 = settings.GetValue("SRM_M21", 60001);

            SRM_PRINT = settings.GetValue("SRM_PRINT", 50);
            SRM_SERVICE = settings.GetValue("SRM_SERVICE", 49);
            SRM_CASH = settings.GetValue("SRM_CASH", 2);
            SRM_CASH5 = settings.GetValue("SRM_CASH5", 2);
            SRM_GIFT = settings.GetValue("SRM_GIFT", 2);
            SRM_VISA = settings.GetValue("SRM_VISA", 3);
            SRM_MCARD = settings.GetValue("SRM_MCARD", 3);
            SRM_DEBIT = settings.GetValue("SRM_DEBIT", 2);
            SRM_PACKAGE = settings.GetValue("SRM_PACKAGE", 2);
            SRM_DISCOUNT_50 = settings.GetValue("SRM_DISCOUNT_50", 1);
            SRM_DISCOUNT_100 = settings.GetValue("SRM_DISCOUNT_100", 1);

            SRM_MARC_ID = settings.GetValue("SRM_MARC_ID", 222);
            SRM_JEAN_ID = settings.GetValue("SRM_JEAN_ID", 111);
            SRM_MANAGER_ID = settings.GetValue("SRM_MANAGER_ID", 333);

            // Stored as long but read with int defaults. The values reach Compare unchanged.
            IgnoreServerName = settings.GetValue("SRM_IGNORE_SERVER_NAME", 0);
            IgnoreTaxes = settings.GetValue("SRM_IGNORE_TAXES", 0);
        }

        /// <summary>
        /// Shows the top-level menu again after each group or submenu returns. It leaves the loop
        /// only when the menu is dismissed or an unlisted number is picked.
        /// </summary>
        private CommandResult SRM_Go()
        {
            Configure();
            while (true)
            {
                SelectionRequest sel = new SelectionRequest();
                sel.Init("Quebec SRM Tests", "Select test To Run");
                sel.Add(1, new FixedString("All Counter"));
                sel.Add(2, new FixedString("All Table"));
                sel.Add(3, new FixedString("Individual Counter"));
                sel.Add(4, new FixedString("Individual Table"));
                OP.RunRequest(sel);
                // A null SelectedEntry means the operator dismissed the menu without choosing.
                if (sel.SelectedEntry == null)
                {
                    return CommandResult.Cancelled;
                }
                // Cleared before the switch so an individual-menu run never inherits the group
                // flag. Cases 1 and 2 set it only around their group call.
                mGroupTest = false;
                switch ((int)sel.SelectedEntry.Number)
                {
                    case 1:
                        mGroupTest = true;
                        RunAllCounter();
                        mGroupTest = false;
                        break;
                    case 2:
                        mGroupTest = true;
                        RunAllTable();
                        mGroupTest = false;
                        break;
                    case 3:
                        RunIndividualCounter();
                        break;
                    case 4:
                        RunIndividualTable();
                        break;
                    default:
                        return CommandResult.Success;
                }
            }
        }

        /// <summary>
        /// Runs the counter scenarios in a fixed order and stops at the first one whose result
        /// IsFailed. That result comes from sign-in, table opening or a step, not from the print
        /// comparison. So a scenario whose printed data does not match shows its errors, and the
        /// chain still moves on to the next one.
        /// </summary>
        private void RunAllCounter()
        {
            if (SRM_Comp_101_Vente_PaiArg().IsFailed) return;
            if (SRM_Comp_102_Vente_PaiCre().IsFailed) return;
            if (SRM_Comp_103_Vente_PaiAut().IsFailed) return;
            if (SRM_Comp_104_Vente_PaiMix().IsFailed) return;
            if (SRM_Comp_105_Vente_Pai_Chang().IsFailed) return;
            if (SRM_Comp_106_Escmpt().IsFailed) return;
            if (SRM_Comp_107_Annul().IsFailed) return;
            if (SRM_Comp_108_Remb_PaiArg().IsFailed) return;
            if (SRM_Comp_109_Remb_Fact_Perm().IsFailed) return;
            if (SRM_Comp_110_Duplicata().IsFailed) return;
            if (SRM_Comp_111_Reimpre().IsFailed) return;
            if (SRM_Comp205_formation().IsFailed) return;
            if (SRM_Comp301_arrnd_paiarg().IsFailed) return;
            if (SRM_Comp302_exemp_tax().IsFailed) return;

        }

        /// <summary>
        /// Chains the table scenarios the same way. Each one opens its own table inside
        /// SRM_RunTest, using the table number it passes.
        /// </summary>
        private void RunAllTable()
        {
            SRM_Tabl_101_vente_paiarg();
            if (SRM_Tabl_103_vente_paiaut().IsFailed) return;
            if (SRM_Tabl_104_vente_paimix().IsFailed) return;
            if (SRM_Tabl_105_vente_pai_chang().IsFailed) return;
            if (SRM_Tabl_106_escmpt().IsFailed) return;
            if (SRM_Tabl_107_annul().IsFailed) return;
            if (SRM_Tabl_108_remb_paiarg().IsFailed) return;
            if (SRM_Tabl_109_remb_fact_perm().IsFailed) return;
            if (SRM_Tabl_110_duplicata().IsFailed) return;
            if (SRM_Tabl_111_reimpre().IsFailed) return;
            if (SRM_Tabl_113_vente_item_impr().IsFailed) return;
            if (SRM_Tabl_205_formation().IsFailed) return;
            if (SRM_Tabl_211_trans_table().IsFailed) return;
            if (SRM_Tabl_301_arrnd_paiarg().IsFailed) return;
            if (SRM_Tabl_302_exemp_tax().IsFailed) return;
        }

        /// <summary>
        /// Shows the counter scenario menu until it is dismissed. Each pick runs one scenario and
        /// then the menu appears again. A number that no case matches does nothing.
        /// </summary>
        private void RunIndividualCounter()
        {

            while (true)
            {
                SelectionRequest sel = new SelectionRequest();
                sel.Init("SRM Counter Tests", "Select test To Run");
                sel.Add(101, new FixedString("Comp_101_Vente_PaiArg"));
                sel.Add(102, new FixedString("Comp_102_Vente_PaiCre"));
                sel.Add(103, new FixedString("Comp_103_Vente_PaiAut"));
                sel.Add(104, new FixedString("Comp_104_Vente_PaiMix"));
                sel.Add(105, new FixedString("Comp_105_Vente_Pai_Chang"));
                sel.Add(106, new FixedString("Comp_106_Escmpt"));
                sel.Add(107, new FixedString("Comp_107_Annul"));
                sel.Add(108, new FixedString("Comp_108_Remb_PaiArg"));
                sel.Add(109, new FixedString("Comp_109_Remb_Fact_Perm"));
                sel.Add(110, new FixedString("Comp_110_Duplicata"));
                sel.Add(111, new FixedString("Comp_111_Reimpre"));
                sel.Add(205, new FixedString("Comp205_formation"));
                sel.Add(301, new FixedString("Comp301_arrnd_paiarg"));
                sel.Add(302, new FixedString("Comp302_exemp_tax"));
                sel.Add(303, new FixedString("Comp303_taxes_incl"));
                OP.RunRequest(sel);
                if (sel.SelectedEntry == null)
                {
                    return;
                }
                // The numbers given to sel.Add above are also the case labels here. Adding a
                // scenario therefore needs both a menu entry and a matching case.
                switch ((int)sel.SelectedEntry.Number)
                {
                    case 101:
                        SRM_Comp_101_Vente_PaiArg();
                        break;
                    case 102:
                        SRM_Comp_102_Vente_PaiCre();
                        break;
                    case 103:
                        SRM_Comp_103_Vente_PaiAut();
                        break;
                    case 104:
                        SRM_Comp_104_Vente_PaiMix();
                        break;
                    case 105:
                        SRM_Comp_105_Vente_Pai_Chang();
                        break;
                    case 106:
                        SRM_Comp_106_Escmpt();
                        break;
                    case 107:
                        SRM_Comp_107_Annul();
                        break;
                    case 108:
                        SRM_Comp_108_Remb_PaiArg();
                        break;
                    case 109:
                        SRM_Comp_109_Remb_Fact_Perm();
                        break;
                    case 110:
                        SRM_Comp_110_Duplicata();
                        break;
                    case 111:
                        SRM_Comp_111_Reimpre();
                        break;
                    case 201:
                        SRM_Comp201_forfait_total();
                        break;
                    case 205:
                        SRM_Comp205_formation();
                        break;
                    case 301:
                        SRM_Comp301_arrnd_paiarg();
                        break;
                    case 302:
                        SRM_Comp302_exemp_tax();
                        break;
                    case 303:
                        SRM_Comp303_taxes_incl();
                        break;
                }
            }
        }

        /// <summary>
        /// Works like RunIndividualCounter, but for the table scenarios.
        /// </summary>
        private void RunIndividualTable()
        {
            while (true)
            {
                SelectionRequest sel = new SelectionRequest();
                sel.Init("SRM Counter Tests", "Select test To Run");
                sel.Add(103, new FixedString("Tabl_103_vente_paiaut"));
                sel.Add(104, new FixedString("Tabl_104_vente_paimix"));
                sel.Add(105, new FixedString("Tabl_105_vente_pai_chang"));
                sel.Add(106, new FixedString("Tabl_106_escmpt"));
                sel.Add(107, new FixedString("Tabl_107_annul"));
                sel.Add(108, new FixedString("Tabl_108_remb_paiarg"));
                sel.Add(109, new FixedString("Tabl_109_remb_fact_perm"));
                sel.Add(110, new FixedString("Tabl_110_duplicata"));
                sel.Add(111, new FixedString("Tabl_111_reimpre"));
                sel.Add(205, new FixedString("Tabl_205_formation"));
                sel.Add(301, new FixedString("Tabl_301_arrnd_paiarg"));
                sel.Add(302, new FixedString("Tabl_302_exemp_tax"));
                sel.Add(303, new FixedString("Tabl_303_taxes_incl"));
                OP.RunRequest(sel);
                if (sel.SelectedEntry == null)
                {
                    return;
                }
                switch ((int)sel.SelectedEntry.Number)
                {
                    case 103:
                        SRM_Tabl_103_vente_paiaut();
                        break;
                    case 104:
                        SRM_Tabl_104_vente_paimix();
                        break;
                    case 105:
                        SRM_Tabl_105_vente_pai_chang();
                        break;
                    case 106:
                        SRM_Tabl_106_escmpt();
                        break;
                    case 107:
                        SRM_Tabl_107_annul();
                        break;
                    case 108:
                        SRM_Tabl_108_remb_paiarg();
                        break;
                    case 109:
                        SRM_Tabl_109_remb_fact_perm();
                        break;
                    case 110:
                        SRM_Tabl_110_duplicata();
                        break;
                    case 111:
                        SRM_Tabl_111_reimpre();
                        break;
                    case 205:
                        SRM_Tabl_205_formation();
                        break;
                    case 211:
                        SRM_Tabl_211_trans_table();
                        break;
                    case 301:
                        SRM_Tabl_301_arrnd_paiarg();
                        break;
                    case 302:
                        SRM_Tabl_302_exemp_tax();
                        break;
                    case 303:
                        SRM_Tabl_303_taxes_incl();
                        break;
                }
            }
        }

        /// <summary>
        /// Counter scenarios pass table number 0, so SRM_RunTest skips SRM_Table. A single
        /// SRM_Print_Results means exactly one captured print is expected. Compare checks it field
        /// by field, and here the four signed amounts add up: 21.00 + 1.05 + 2.09 = 24.14.
        /// </summary>
        private CommandResult SRM_Comp_101_Vente_PaiArg()
        {
            SRM_Print_Results results = new SRM_Print_Results("I", "O", "N", "RFER", "MARC", "", "ARG", "N", "S", "O", "+000021.00", "+000001.05", "+000002.09", "+000024.14");
            return SRM_RunTest("Comp-101-Vente-PaiArg", SRM_MARC_ID, 0, new List<string>() { "M5", "M12", "CASH" }, results);
        }

        private CommandResult SRM_Comp_102_Vente_PaiCre()
        {
            // VISA passes no amount, so SRM_AddVisa asks the operator for CS.GuestCheck.TotalDue,
            // which is 57.38 when the items price as the expected print says.
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "CRE", "N", "S", "O", "+000049.90", "+000002.50", "+000004.98", "+000057.38");
            return SRM_RunTest("Comp-102-Vente-PaiCre", SRM_JEAN_ID, 0, new List<string>() { "M15", "M13", "VISA" }, pr);
        }
        private CommandResult SRM_Comp_103_Vente_PaiAut()
        {
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "AUT", "N", "S", "O", "+000023.20", "+000001.16", "+000002.31", "+000026.67");
            return SRM_RunTest("Comp-103-Vente-PaiAut", SRM_JEAN_ID, 0, new List<string>() { "M8", "M11", "GIFT" }, pr);
        }
        private CommandResult SRM_Comp_104_Vente_PaiMix()
        {
            // VISA_5 passes 5 to SRM_AddVisa, so the card prompt is for 5.00 rather than the 10.86
            // expected total. The CASH step comes after it.
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "MIX", "N", "S", "O", "+000009.45", "+000000.47", "+000000.94", "+000010.86");
            return SRM_RunTest("Comp-104-Vente-PaiMix", SRM_JEAN_ID, 0, new List<string>() { "M2", "M4", "VISA_5", "CASH" }, pr);
        }
        private CommandResult SRM_Comp_105_Vente_Pai_Chang()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "ARG", "N", "S", "O", "+000027.20", "+000001.36", "+000002.71", "+000031.27"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "ARG", "N", "S", "O", "-000027.20", "-000001.36", "-000002.71", "-000031.27"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "CRE", "N", "S", "O", "+000027.20", "+000001.36", "+000002.71", "+000031.27")
            };
            // Three prints are expected in order: the sale, one whose four amounts are the sale's
            // negated, and one with the sale's amounts again. The steps pay cash, reopen the
            // closed check by number with ADJUST, remove that payment with VOID_PAYMENT and then
            // pay by card.
            CommandResult x = SRM_RunTest("Comp_105_Vente_Pai_Chang", SRM_JEAN_ID, 0, new List<string>() { "M4", "M5", "M6", "M7", "CASH", "ADJUST", "VOID_PAYMENT", "VISA" }, results);

            CS.GuestCheck.TF_CLSD_CHK_EDIT = false;

            return x;
        }

        private CommandResult SRM_Comp_106_Escmpt()
        {
            // DISCOUNT_50 runs SRM_Discount with the SRM_DISCOUNT_50 object before DEBIT pays
            // through CashLikePayment.
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "DEB", "N", "S", "O", "+000024.95", "+000001.25", "+000002.49", "+000028.69");
            return SRM_RunTest("Comp_106_Escmpt", SRM_JEAN_ID, 0, new List<string>() { "M13", "M15", "DISCOUNT_50", "DEBIT" }, pr);
        }

        private CommandResult SRM_Comp_107_Annul()
        {
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "ARG", "N", "S", "O", "+000009.95", "+000000.50", "+000000.99", "+000011.44");
            // VOID_LAST removes the last active parent entry, which here is the M11 item, before
            // CASH pays.
            return SRM_RunTest("Comp_107_Annul", SRM_JEAN_ID, 0, new List<string>() { "M9", "M11", "VOID_LAST", "CASH" }, pr);
        }

        private CommandResult SRM_Comp_108_Remb_PaiArg()
        {
            // TR_VOID_ON sets CS.TF_TRANS_VOID around the two item steps, and TR_VOID_OFF clears
            // it before payment. The expected amounts are negative: -37.45 - 1.87 - 3.74 = -43.06.
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "ARG", "N", "S", "O", "-000037.45", "-000001.87", "-000003.74", "-000043.06");
            return SRM_RunTest("Comp_108_Remb_PaiArg", SRM_JEAN_ID, 0, new List<string>() { "TR_VOID_ON", "M12", "M13", "TR_VOID_OFF", "CASH" }, pr);
        }

        private CommandResult SRM_Comp_109_Remb_Fact_Perm()
        {
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "MIX", "N", "S", "O", "-000009.45", "-000000.47", "-000000.94", "-000010.86");
            // GC opens the check with BeginCheck while void mode is on, which also records its
            // number. The item and payment steps match Comp_104, and the expected amounts are
            // Comp_104's negated: -9.45, -0.47, -0.94, -10.86.
            return SRM_RunTest("Comp_109_Remb_Fact_Perm", SRM_JEAN_ID, 0, new List<string>() { "TR_VOID_ON", "GC", "M2", "M4", "VISA_5", "CASH", "TR_VOID_OFF" }, pr);
        }

        private CommandResult SRM_Comp_110_Duplicata()
        {
            List<SRM_Print_Results> pr = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "ARG", "N", "S", "O", "+000015.20", "+000000.76", "+000001.52", "+000017.48"),
                new SRM_Print_Results("I", "O", "O", "RFER", "JEAN-FRANC", "", "ARG", "N", "S", "O", "+000015.20", "+000000.76", "+000001.52", "+000017.48")
            };
            // Two prints are expected, the sale and the DUPLICATA reprint. They differ only in the
            // third string, "N" and then "O".
            return SRM_RunTest("Comp_110_Duplicata", SRM_JEAN_ID, 0, new List<string>() { "M6", "M7", "CASH", "DUPLICATA" }, pr);
        }

        private CommandResult SRM_Comp_111_Reimpre()
        {
            List<SRM_Print_Results> pr = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "ARG", "N", "S", "O", "+000022.90", "+000001.15", "+000002.28", "+000026.33"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "", "ARG", "O", "S", "O", "+000022.90", "+000001.15", "+000002.28", "+000026.33")
            };
            // Two prints are expected, differing only in the eighth string, "N" for the sale and
            // "O" after REPRINT. SRM_Reprint(false) tells the operator to answer No at the
            // Duplicata prompt.
            return SRM_RunTest("Comp_111_Reimpre", SRM_JEAN_ID, 0, new List<string>() { "M9", "M10", "CASH", "REPRINT" }, pr);
        }

        private CommandResult SRM_Comp201_forfait_total()
        {
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "MARC", "", "SOB", "N", "F", "O", "+000000.00", "+000000.00", "+000000.00", "+000000.00");
            // PACKAGE pays through CashLikePayment with the SRM_PACKAGE object, and every expected
            // amount is zero.
            return SRM_RunTest("Comp201_forfait_total", SRM_JEAN_ID, 0, new List<string>() { "M11", "M12", "PACKAGE" }, pr);
        }

        private CommandResult SRM_Comp205_formation()
        {
            SRM_Print_Results pr = new SRM_Print_Results("I", "F", "N", "RFER", "JEAN-FRANC", "", "ARG", "N", "S", "O", "+000033.90", "+000001.70", "+000003.38", "+000038.98");
            // TRAINING_ON sets CS.GuestCheck.Training before CASH, and TRAINING_OFF clears it
            // afterwards. The expected print has "F" as its second string where the other
            // scenarios have "O".
            return SRM_RunTest("Comp205_formation", SRM_JEAN_ID, 0, new List<string>() { "M7", "M14", "TRAINING_ON", "CASH", "TRAINING_OFF" }, pr);
        }

        private CommandResult SRM_Comp301_arrnd_paiarg()
        {
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "MARC", "", "ARG", "N", "S", "O", "+000011.90", "+000000.60", "+000001.19", "+000013.69");
            // CASH_5CENTS pays with the SRM_CASH5 object. The expected total is 11.90 + 0.60 +
            // 1.19 = 13.69.
            return SRM_RunTest("Comp301_arrnd_paiarg", SRM_MARC_ID, 0, new List<string>() { "M2", "M7", "CASH_5CENTS" }, pr);
        }

        private CommandResult SRM_Comp302_exemp_tax()
        {
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "MARC", "", "ARG", "N", "S", "O", "+000015.20", "+000000.00", "+000000.00", "+000015.20");
            // TAX_EXEMPT runs TaxExemptAll, so both tax amounts are expected to be zero and the
            // total equals the first amount, 15.20. SRM_RunTest calls TaxExempt.ResetAll
            // afterwards.
            return SRM_RunTest("Comp302_exemp_tax", SRM_MARC_ID, 0, new List<string>() { "M6", "M7", "TAX_EXEMPT", "CASH" }, pr);
        }

        private CommandResult SRM_Comp303_taxes_incl()
        {
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "MARC", "", "ARG", "N", "S", "O", "+000015.20", "+000000.66", "+000001.32", "+000015.20");
            // INCL_ON sets the type of both tax rates to ETaxType.CANADIAN between M20 and M21.
            // The expected total equals the first amount, 15.20, rather than that amount plus 0.66
            // and 1.32. SRM_RunTest puts the saved tax types back.
            return SRM_RunTest("Comp303_taxes_incl", SRM_MARC_ID, 0, new List<string>() { "M20", "INCL_ON", "M21", "CASH" }, pr);
        }


        private CommandResult SRM_Tabl_101_vente_paiarg()
        {
            SRM_Print_Results pr = new SRM_Print_Results("N", "O", "N", "RFER", "MARC", "1", "ARG", "N", "S", "N", "+000065.10", "+000003.26", "+000006.49", "+000074.85");
            // A nonzero table number makes SRM_RunTest open table 1 through SRM_Table before the
            // steps run. S1 and S2 set the current seat for the items that follow them.
            return SRM_RunTest("Tabl_101_vente_paiarg", SRM_MARC_ID, 1, new List<string>() { "S1", "M7", "M13", "S2", "M6", "M15", "PRINT", "PICKUP", "CASH" }, pr);
        }
        private CommandResult SRM_Tabl_103_vente_paiaut()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "7", "SOB", "N", "S", "N", "+000036.90", "+000001.85", "+000003.68", "+000042.43"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "7", "AUT", "N", "S", "N", "+000036.90", "+000001.85", "+000003.68", "+000042.43", "+000036.90")

            };
            // Two prints are expected, one for PRINT and one for the GIFT payment. PICKUP reopens
            // the check by mCheckNumber after a three-second pause. Where a fifteenth string is
            // given, it equals the first amount of the expected print before it, here 36.90.
            return SRM_RunTest("Tabl_103_vente_paiaut", SRM_JEAN_ID, 7, new List<string>() { "S1", "M3", "M4", "S2", "M10", "M11", "PRINT", "PICKUP", "GIFT" }, results);
        }
        private CommandResult SRM_Tabl_104_vente_paimix()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "6", "SOB", "N", "S", "N", "+000074.10", "+000003.71", "+000007.39", "+000085.20"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "6", "MIX", "N", "S", "N", "+000074.10", "+000003.71", "+000007.39", "+000085.20", "+000074.10")

            };
            return SRM_RunTest("Tabl_104_vente_paimix", SRM_JEAN_ID, 6, new List<string>() { "S1", "M15", "M16", "S2", "M8", "M9", "PRINT", "PICKUP", "GIFT_10", "CASH" }, results);
        }

        private CommandResult SRM_Tabl_105_vente_pai_chang()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "47", "SOB", "N", "S", "N", "+000027.20", "+000001.36", "+000002.71", "+000031.27"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "47", "ARG", "N", "S", "N", "+000027.20", "+000001.36", "+000002.71", "+000031.27", "+000027.20"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "47", "ARG", "N", "S", "N", "-000027.20", "-000001.36", "-000002.71", "-000031.27"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "47", "CRE", "N", "S", "N", "+000027.20", "+000001.36", "+000002.71", "+000031.27")
            };
            // Four prints are expected: one for PRINT, then the three from the cash, ADJUST with
            // VOID_PAYMENT, and card sequence used in Comp_105, all on table 47's check.
            return SRM_RunTest("Tabl_105_vente_pai_chang", SRM_JEAN_ID, 47, new List<string>() { "S1", "M4", "M5", "S2", "M6", "M7", "PRINT", "PICKUP", "CASH", "ADJUST", "VOID_PAYMENT", "VISA" }, results);
        }

        private CommandResult SRM_Tabl_106_escmpt()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "16", "SOB", "N", "S", "N", "+000051.35", "+000002.57", "+000005.12", "+000059.04"),
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "16", "SOB", "N", "S", "N", "+000074.30", "+000003.72", "+000007.41", "+000085.43", "+000051.35"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "16", "SOB", "N", "S", "N", "+000000.00", "+000000.00", "+000000.00", "+000000.00", "+000074.30")
            };
            // The check is printed and picked up twice. The second print's fifteenth string,
            // 51.35, is the first print's first amount. DISCOUNT_100 then brings all four amounts
            // of the last print to zero.
            return SRM_RunTest("Tabl_106_escmpt", SRM_JEAN_ID, 16, new List<string>() { "S1", "M9", "M10", "S2", "M11", "M12", "PRINT", "PICKUP", "S1", "M13", "PRINT", "PICKUP", "DISCOUNT_100", "CASH" }, results);
        }

        private CommandResult SRM_Tabl_107_annul()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "36", "SOB", "N", "S", "N", "+000090.35", "+000004.52", "+000009.01", "+000103.88"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "36", "SOB", "N", "S", "N", "+000000.00", "+000000.00", "+000000.00", "+000000.00", "+000090.35")
            };
            // After the first print and pickup, the same seats and items are entered again with
            // TR_VOID_ON set. The final print expects zero amounts, with 90.35 as its fifteenth
            // string.
            return SRM_RunTest("Tabl_107_annul", SRM_JEAN_ID, 36, new List<string>() { "S1", "M12", "M13", "S2", "M14", "M15", "PRINT", "PICKUP", "TR_VOID_ON", "S1", "M12", "M13", "S2", "M14", "M15", "TR_VOID_OFF", "CASH" }, results);
        }

        private CommandResult SRM_Tabl_108_remb_paiarg()
        {
            SRM_Print_Results pr = new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "59", "ARG", "N", "S", "N", "-000021.70", "-000001.09", "-000002.16", "-000024.95");
            // Table 59 receives only items entered while void mode is on, so the one expected
            // print is negative: -21.70 - 1.09 - 2.16 = -24.95.
            return SRM_RunTest("Tabl_108_remb_paiarg", SRM_JEAN_ID, 59, new List<string>() { "TR_VOID_ON", "S1", "M5", "M6", "M7", "TR_VOID_OFF", "CASH" }, pr);
        }

        private CommandResult SRM_Tabl_109_remb_fact_perm()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "57", "SOB", "N", "S", "N", "+000065.10", "+000003.26", "+000006.49", "+000074.85"),
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "57", "SOB", "N", "S", "N", "+000079.05", "+000003.95", "+000007.89", "+000090.89", "+000065.10"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "57", "CRE", "N", "S", "N", "+000079.05", "+000003.95", "+000007.89", "+000090.89", "+000079.05"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "57", "CRE", "N", "S", "N", "-000079.05", "-000003.95", "-000007.89", "-000090.89")

            };
            // After MCARD pays, T57 runs SRM_Table(57) again, which replaces mCheckNumber with the
            // check then current. The items are then entered again in void mode and paid by MCARD.
            // The fourth expected print is the third one negated.
            return SRM_RunTest("Tabl_109_remb_fact_perm", SRM_JEAN_ID, 57, new List<string>() { "S1", "M7", "M13", "S2", "M6", "M15", "PRINT", "PICKUP", "S1", "M11", "PRINT", "PICKUP", "MCARD", "T57", "TR_VOID_ON", "S1", "M7", "M13", "S2", "M6", "M15", "S1", "M11", "MCARD" }, results);
        }

        private CommandResult SRM_Tabl_110_duplicata()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "45", "SOB", "N", "S", "N", "+000020.45", "+000001.02", "+000002.04", "+000023.51"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "45", "ARG", "N", "S", "N", "+000020.45", "+000001.02", "+000002.04", "+000023.51", "+000020.45"),
                new SRM_Print_Results("I", "O", "O", "RFER", "JEAN-FRANC", "45", "ARG", "N", "S", "N", "+000020.45", "+000001.02", "+000002.04", "+000023.51", "+000020.45")
            };
            // Three prints are expected: the PRINT step, the cash sale, and the DUPLICATA reprint,
            // which differs from the sale only in its third string.
            return SRM_RunTest("Tabl_110_duplicata", SRM_JEAN_ID, 45, new List<string>() { "S1", "M2", "M3", "S2", "M4", "M5", "PRINT", "PICKUP", "CASH", "DUPLICATA" }, results);
        }

        private CommandResult SRM_Tabl_111_reimpre()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "43", "SOB", "N", "S", "N", "+000077.35", "+000003.87", "+000007.72", "+000088.94"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "43", "ARG", "N", "S", "N", "+000077.35", "+000003.87", "+000007.72", "+000088.94", "+000077.35"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "43", "ARG", "O", "S", "N", "+000077.35", "+000003.87", "+000007.72", "+000088.94","+000077.35")
            };
            // Same sequence as Tabl_110, but REPRINT turns the eighth string of the last print
            // into "O".
            return SRM_RunTest("Tabl_111_reimpre", SRM_JEAN_ID, 43, new List<string>() { "S1", "M11", "M12", "S2", "M13", "M14", "PRINT", "PICKUP", "CASH", "REPRINT" }, results);
        }

        private CommandResult SRM_Tabl_113_vente_item_impr()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "4", "SOB", "N", "S", "N", "+000016.20", "+000000.81", "+000001.62", "+000018.63"),
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "4", "SOB", "N", "S", "N", "+000030.70", "+000001.54", "+000003.06", "+000035.30", "+000016.20"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "4", "DEB", "N", "S", "N", "+000030.70", "+000001.54", "+000003.06", "+000035.30", "+000030.70")
            };
            // Items are added in two rounds, each followed by PRINT and PICKUP. Each fifteenth
            // string is the first amount of the print before it: 16.20 and then 30.70.
            return SRM_RunTest("Tabl_113_vente_item_impr", SRM_JEAN_ID, 4, new List<string>() { "S1", "M1", "M2", "S2", "M3", "M15", "PRINT", "PICKUP", "S1", "M12", "PRINT", "PICKUP", "DEBIT" }, results);
        }

        private CommandResult SRM_Tabl_205_formation()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I","F","N","ADDI","JEAN-FRANC","62","SOB","N","S","N","+000051.35",  "+000002.57",  "+000005.12",  "+000059.04"),
                new SRM_Print_Results("I","F","N","RFER","JEAN-FRANC","62","ARG","N","S","N","+000051.35", "+000002.57",  "+000005.12",  "+000059.04","+000051.35")
            };
            // TRAINING_ON is set before the first PRINT, so both expected prints carry "F" as
            // their second string.
            return SRM_RunTest("Tabl_205_formation", SRM_JEAN_ID, 62, new List<string>() { "S1", "M9", "M10", "S2", "M11", "M12", "TRAINING_ON", "PRINT", "PICKUP", "CASH", "TRAINING_OFF" }, results);
        }

        private CommandResult SRM_Tabl_211_trans_table()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "34", "SOB", "N", "S", "N", "+000090.35", "+000004.52", "+000009.01", "+000103.88"),
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "35", "SOB", "N", "S", "N",  "+000118.30", "+000005.92", "+000011.80", "+000136.02", "+000090.35"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "35", "ARG", "N", "S", "N", "+000118.30",  "+000005.92", "+000011.80", "+000136.02", "+000118.30")
            };
            // Table 34 is opened first, so its check becomes mCheckNumbers[0]. T35 opens table 35
            // and adds its check number. ADD_CHECK then hands mCheckNumbers[0] to
            // AddTransferCheckByNumber, and the last print on table 35 expects 118.30 as its first
            // amount, up from the 90.35 printed for table 34.
            return SRM_RunTest("Tabl_211_trans_table", SRM_JEAN_ID, 34, new List<string>() { "S1", "M12", "M13", "S2", "M14", "M15", "PRINT", "PICKUP", "S1", "M16", "SERVICE", "T35", "SERVICE", "PICKUP", "ADD_CHECK", "PRINT", "PICKUP", "CASH" }, results);
        }

        private CommandResult SRM_Tabl_301_arrnd_paiarg()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "58", "SOB", "N", "S", "N", "+000077.35", "+000003.87", "+000007.72", "+000088.94"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "58", "ARG", "N", "S", "N", "+000077.35", "+000003.87", "+000007.72", "+000088.94", "+000077.35")
            };
            // The two rounds total 88.94, which CASH_5CENTS then pays with the SRM_CASH5 object.
            return SRM_RunTest("Tabl_301_arrnd_paiarg", SRM_JEAN_ID, 58, new List<string>() { "S1", "M11", "M12", "S2", "M13", "M14", "PRINT", "PICKUP", "CASH_5CENTS" }, results);
        }

        private CommandResult SRM_Tabl_302_exemp_tax()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "54", "SOB", "N", "S", "N", "+000040.10", "+000000.00", "+000000.00", "+000040.10"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "54", "ARG", "N", "S", "N", "+000040.10", "+000000.00", "+000000.00", "+000040.10", "+000040.10")
            };
            // TAX_EXEMPT runs before the first PRINT, so both prints expect zero taxes and 40.10
            // as both first and last amount.
            return SRM_RunTest("Tabl_302_exemp_tax", SRM_JEAN_ID, 54, new List<string>() { "S1", "M7", "M8", "S2", "M9", "M10", "TAX_EXEMPT", "PRINT", "PICKUP", "CASH" }, results);
        }

        private CommandResult SRM_Tabl_303_taxes_incl()
        {
            List<SRM_Print_Results> results = new List<SRM_Print_Results>()
            {
                new SRM_Print_Results("I", "O", "N", "ADDI", "JEAN-FRANC", "19", "SOB", "N", "S", "N", "+000015.20", "+000000.66", "+000001.32", "+000015.20"),
                new SRM_Print_Results("I", "O", "N", "RFER", "JEAN-FRANC", "19", "ARG", "N", "S", "N", "+000015.20", "+000000.66", "+000001.32", "+000015.20", "+000015.20")
            };
            // Only seat 1 is used. INCL_ON sits between M20 and M21, and both prints expect 15.20
            // as total, like Comp303.
            return SRM_RunTest("Tabl_303_taxes_incl", SRM_JEAN_ID, 19, new List<string>() { "S1", "M20", "INCL_ON", "M21", "PRINT", "PICKUP", "CASH" }, results);
        }

        /// <summary>
        /// Runs the SignIn handler with the id as keyboard text. On failure, the handler's final
        /// state is copied back and BegunAsFastTransaction is cleared. Most helpers below follow
        /// this same pattern: copy state in, run, and copy state back only on failure.
        /// </summary>
        private CommandResult SRM_SignIn(long id)
        {
            CommandHandlerBase cmd = new SignIn();
            CopyInitialStateTo(cmd);
            cmd.KeyboardData.Text = id.ToString();
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        /// <summary>
        /// SRM_RunTest ignores this result and signs in right after it.
        /// </summary>
        private CommandResult SRM_SignOut()
        {
            CommandHandlerBase cmd = new SignOut();
            CopyInitialStateTo(cmd);
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        /// <summary>
        /// Runs one scenario from start to end. The result returned comes from sign-in, table
        /// opening or RunSteps. Print mismatches are only shown through OP.ShowError and never
        /// change that result. expectedResults may be one SRM_Print_Results or a List of them; for
        /// null or any other type, no comparison is done.
        /// </summary>
        CommandResult SRM_RunTest(string testName, long signInId, int tableNumber, List<string> steps, object expectedResults)
        {
            // Per-scenario state is reset before sign-in so nothing from the previous scenario
            // leaks in. For example, mCheckNumber at 0 makes the first cash-like payment record
            // the current check.
            mTestName = testName;
            mCheckNumber = 0;
            mCheckNumbers.Clear();
            CS.GuestCheck.PaidInFull = false;
            CS.GuestCheck.ClosedCheckReprint = false;
            CS.GuestCheck.CheckCloseTime = new DateTime();
            SRM_TEST_NAME = testName;

            // Shows a timed notice with the scenario name before any step runs.
            OP.ShowMessageWithTimer(string.Format("Running test {0}", testName), 2, null);

            CommandResult result = CommandResult.Success;
            // There are three cases. With nobody signed in, the scenario's id signs in. With a
            // different employee signed in, that employee signs out and the id signs in. With the
            // same id already signed in, the session is kept.
            if (!OP.TransactionState.EmployeeSession.EmployeeSignedIn)
            {
                result = SRM_SignIn(signInId);
            }
            else if (OP.TransactionState.EmployeeSession.Employee.IdNumber != signInId)
            {
                SRM_SignOut();
                result = SRM_SignIn(signInId);
            }

            if (result.IsFailed)
                return result;

            // Set forgein bit
            bool ForeignOptionBits = CS.TaxParm.ForeignOptionBits.CheckBit(1);
            // The types of tax rates 0 and 1 are saved because INCL_ON overwrites them. They,
            // together with the earlier state of foreign option bit 1, are restored after the
            // comparison.
            ETaxType tax1 = CS.TaxParm.Taxes.TaxRate[0].TaxType;
            ETaxType tax2 = CS.TaxParm.Taxes.TaxRate[1].TaxType;
            // Bit 1 stays set while the steps and the comparison run.
            CS.TaxParm.ForeignOptionBits.SetBit(1);
            if (tableNumber != 0)
            {
                // The table is opened before ACTUAL_SRM_DATA is replaced below, so nothing
                // captured while opening it counts toward mPrintedList.
                result = SRM_Table(tableNumber);
                if (result.IsFailed)
                    return result;
            }

            // A fresh, empty capture object and an empty list mean only prints made by the steps
            // are compared.
            QuebecSRM.ACTUAL_SRM_DATA = new SRM_Print_Results();
            mPrintedList.Clear();

            // Step through the test steps 
            result = RunSteps(testName, steps, ref result, true);

            // Compare appends one message per difference found to this list.
            List<string> errorList = new List<string>();
            if (expectedResults != null)
            {
                if (expectedResults is SRM_Print_Results)
                {
                    // Exactly one print is required. With zero or with two, only the count is
                    // reported and no field is compared.
                    if (mPrintedList.Count != 1)
                    {
                        string errorMessage = String.Format("{0} errors: expected 1 print but got {1}", SRM_TEST_NAME, mPrintedList.Count);
                        OP.ShowError(errorMessage);
                    }
                    else
                    {
                        SRM_Print_Results expected = (SRM_Print_Results)expectedResults;
                        // The messages are joined with "; " after the scenario name and shown as
                        // one error.
                        mPrintedList[0].Compare(expected, errorList, IgnoreServerName, IgnoreTaxes);
                        if (errorList.Count > 0)
                        {
                            string errorMessage = String.Format("{0} errors: ", SRM_TEST_NAME);
                            errorMessage += errorList[0];
                            for (int i = 1; i < errorList.Count; i++)
                            {
                                errorMessage += "; " + errorList[i];
                            }
                            OP.ShowError(errorMessage);
                        }
                        else if (!mGroupTest)
                        {
                            OP.ShowMessage(String.Format("{0} passed ", SRM_TEST_NAME));
                        }
                    }
                }
                else if (expectedResults is List<SRM_Print_Results>)
                {
                    List<SRM_Print_Results> expected = (List<SRM_Print_Results>)expectedResults;
                    // When the counts differ, the two counts are reported and no field comparison
                    // is done.
                    if (mPrintedList.Count != expected.Count)
                    {
                        string errorMessage = String.Format("{0} errors: expected {1} print but got {2}", SRM_TEST_NAME, expected.Count, mPrintedList.Count);
                        OP.ShowError(errorMessage);
                    }
                    else
                    {
                        // round is increased before the message is built, so a mismatch on the
                        // second expected print reads "(round 2)".
                        int round = 0;
                        bool passed = true;
                        foreach (SRM_Print_Results exp in expected)
                        {
                            mPrintedList[round].Compare(exp, errorList, IgnoreServerName, IgnoreTaxes);
                            round++;
                            if (errorList.Count > 0)
                            {
                                string errorMessage = String.Format("{0} errors (round {1}): ", SRM_TEST_NAME, round);
                                errorMessage += errorList[0];
                                for (int i = 1; i < errorList.Count; i++)
                                {
                                    errorMessage += "; " + errorList[i];
                                }
                                passed = false;
                                OP.ShowError(errorMessage);
                                // Clearing after each failing round keeps one round's messages out
                                // of the next round's error.
                                errorList.Clear();
                            }
                        }
                        // "passed" is shown only when every round matched and no group run is in
                        // progress.
                        if (passed && !mGroupTest)
                        {
                            OP.ShowMessage(String.Format("{0} passed ", SRM_TEST_NAME));
                        }
                    }
                }
            }

            // restore foreign settings
            CS.TaxParm.Taxes.TaxRate[0].TaxType = tax1;
            CS.TaxParm.Taxes.TaxRate[1].TaxType = tax2;
            // Bit 1 returns to exactly the state saved before it was set, either set or reset.
            if (ForeignOptionBits)
            {
                CS.TaxParm.ForeignOptionBits.SetBit(1);
            }
            else
            {
                CS.TaxParm.ForeignOptionBits.ResetBit(1);
            }
            // Tax exemption is cleared so TAX_EXEMPT does not carry into the next scenario.
            // SRM_TEST_NAME is emptied once the scenario is done.
            CS.GuestCheck.TaxExempt.ResetAll();
            SRM_TEST_NAME = string.Empty;

            // Reopen, payment-void, edit and duplicata flags are cleared so the next scenario
            // starts with a plain check.
            CS.GuestCheck.TF_CLSD_CHK_EDIT = false;
            CS.GuestCheck.TF_REOPENED_CHECK = false;
            CS.GuestCheck.TF_REOPENED_THIS_RND = false;
            CS.GuestCheck.TF_PAYMENT_VOIDED = false;
            CS.GuestCheck.TF_CLSD_CHK_EDIT = false;
            CS.GuestCheck.TF_DUPLICATA_QUEBECSRM = false;

            CS.GuestCheck.PaidInFull = false;
            CS.GuestCheck.CheckCloseTime = new DateTime();
            CS.GuestCheck.BegunAsFastTransaction = false;

            return result;
        }

        /// <summary>
        /// Maps each step name to one helper and runs them in list order, stopping at the first
        /// result that IsFailed. An unknown name only shows a message and leaves result unchanged,
        /// so the loop goes on to the next step.
        /// </summary>
        private CommandResult RunSteps(string testName, List<string> steps, ref CommandResult result, bool usTax)
        {
            foreach (string step in steps)
            {
                switch (step)
                {
                    case "GC": result = SRM_BeginCheck(); break;
                    case "M1": result = SRM_AddMenuItem(SRM_M1); break;
                    case "M2": result = SRM_AddMenuItem(SRM_M2); break;
                    case "M3": result = SRM_AddMenuItem(SRM_M3); break;
                    case "M4": result = SRM_AddMenuItem(SRM_M4); break;
                    case "M5": result = SRM_AddMenuItem(SRM_M5); break;
                    case "M6": result = SRM_AddMenuItem(SRM_M6); break;
                    case "M7": result = SRM_AddMenuItem(SRM_M7); break;
                    case "M8": result = SRM_AddMenuItem(SRM_M8); break;
                    case "M9": result = SRM_AddMenuItem(SRM_M9); break;
                    case "M10": result = SRM_AddMenuItem(SRM_M10); break;
                    case "M11": result = SRM_AddMenuItem(SRM_M11); break;
                    case "M12": result = SRM_AddMenuItem(SRM_M12); break;
                    case "M13": result = SRM_AddMenuItem(SRM_M13); break;
                    case "M14": result = SRM_AddMenuItem(SRM_M14); break;
                    case "M15": result = SRM_AddMenuItem(SRM_M15); break;
                    case "M16": result = SRM_AddMenuItem(SRM_M16); break;
                    case "M17": result = SRM_AddMenuItem(SRM_M17); break;
                    case "M18": result = SRM_AddMenuItem(SRM_M18); break;
                    case "M19": result = SRM_AddMenuItem(SRM_M19); break;
                    case "M20": result = SRM_AddMenuItem(SRM_M20); break;
                    case "M21": result = SRM_AddMenuItem(SRM_M21); break;
                    case "CASH": result = SRM_AddCash(); break;
                    case "CASH_5CENTS": result = SRM_AddCash5Cents(); break;
                    case "VISA": result = SRM_AddVisa(SRM_VISA); break;
                    case "VISA_5": result = SRM_AddVisa(SRM_VISA, 5); break;
                    case "VISA_20.59": result = SRM_AddVisa(SRM_VISA, 20.59m); break;
                    case "MCARD": result = SRM_AddVisa(SRM_MCARD); break;
                    case "GIFT": result = SRM_AddGift(); break;
                    case "GIFT_5": result = SRM_AddGift(5); break;
                    case "GIFT_10": result = SRM_AddGift(10); break;
                    case "DEBIT": result = SRM_AddDebit(); break;
                    case "ADJUST": result = SRM_AdjustClosedCheck(); break;
                    case "VOID_PAYMENT": result = SRM_VoidPayment(); break;
                    case "DISCOUNT_50": result = SRM_Discount_50(); break;
                    case "DISCOUNT_100": result = SRM_Discount_100(); break;
                    case "TR_VOID_ON": result = SRM_TrVoidOn(); break;
                    case "TR_VOID_OFF": result = SRM_TrVoidOff(); break;
                    case "VOID_LAST": result = SRM_VoidLast(); break;
                    case "DUPLICATA": result = SRM_Duplicata(); break;
                    case "REPRINT": result = SRM_Reprint(false); break;
                    case "PACKAGE": result = SRM_Package(); break;
                    case "EVENT_ON": result = SRM_EventtOn(); break;
                    case "EVENT_OFF": result = SRM_EventtOff(); break;
                    case "PICKUP": result = SRM_Pickup(); break;
                    case "PRINT": result = SRM_Print(); break;
                    case "SERVICE": result = SRM_Service(); break;
                    case "TRAINING_ON": result = SRM_TrainingOn(); break;
                    case "TRAINING_OFF": result = SRM_TrainingOff(); break;
                    case "TAX_EXEMPT": result = SRM_TaxExempt(); break;
                    case "INCL_ON": result = SRM_InclOn(); break;
                    case "T35": result = SRM_Table(35); break;
                    case "T57": result = SRM_Table(57); break;
                    case "ADD_CHECK": result = SRM_AddCheck(); break;
                    case "S1": result = SRM_Seat1(); break;
                    case "S2": result = SRM_Seat2(); break;
                    // The name is shown so a misspelled step can be found.
                    default: OP.ShowMessage(String.Format("Unknown SRM command {0}", step)); break;
                }
                if (result.IsFailed)
                {
                    OP.ShowMessage(String.Format("Test {0} failed", testName));
                    OP.ShowError(result);
                    break;
                }
                // A print counts when EtatDoc is non-empty. The captured object is kept and a new
                // one takes its place, so at most one print per step enters mPrintedList.
                if (QuebecSRM.ACTUAL_SRM_DATA != null && !StringUtils.IsEmpty(QuebecSRM.ACTUAL_SRM_DATA.EtatDoc))
                {
                    mPrintedList.Add(QuebecSRM.ACTUAL_SRM_DATA);
                    QuebecSRM.ACTUAL_SRM_DATA = new SRM_Print_Results(); // clear for next print
                }
            }
            return result;
        }

        /// <summary>
        /// On success, totals are recalculated so the TotalDue that SRM_AddVisa reads without an
        /// amount includes this item.
        /// </summary>
        private CommandResult SRM_AddMenuItem(int number)
        {
            MenuItemNumberParameters mmi = new MenuItemNumberParameters(number);
            CommandResult result = MenuItemOrderer.OrderByMenuItemNum(this, mmi);

            if (result.IsFailed)
            {
                OP.ShowError(result);
            }
            else
            {
                CS.CalculateTotals();
            }

            return result;
        }

        /// <summary>
        /// CASH and CASH_5CENTS differ only in the object number they pass.
        /// </summary>
        private CommandResult SRM_AddCash()
        {
            int cashOjNum = this.SRM_CASH;
            return CashLikePayment(cashOjNum);
        }
        private CommandResult SRM_AddCash5Cents()
        {
            int cashOjNum = this.SRM_CASH5;
            return CashLikePayment(cashOjNum);
        }
        private CommandResult SRM_Package()
        {
            int cashOjNum = this.SRM_PACKAGE;
            return CashLikePayment(cashOjNum);
        }
        private CommandResult SRM_EventtOn()
        {
            CS.GuestCheck.EventDefDtlID = 1;
            return CommandResult.Success;
        }
        private CommandResult SRM_EventtOff()
        {
            CS.GuestCheck.EventDefDtlID = 0;
            return CommandResult.Success;
        }

        /// <summary>
        /// The first payment records the check number when nothing has set it yet. Counter
        /// scenarios without GC keep mCheckNumber at 0 until here, and a later ADJUST relies on
        /// that number.
        /// </summary>
        private CommandResult CashLikePayment(int paymentObjNum)
        {
            if (mCheckNumber == 0)
            {
                mCheckNumber = CS.GuestCheck.CheckNumber;
                mCheckNumbers.Add(mCheckNumber);
            }

            CommandHandlerBase cmd = new Payment();
            CopyInitialStateTo(cmd);
            cmd.InitiatingCommand.Number = paymentObjNum;
            cmd.InitiatingCommand.Arguments = "Cash:Cash";
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        /// <summary>
        /// A nonzero amount is put into KeyboardData and into the argument string. For example,
        /// GIFT_10 gives "Cash:Cash $ " followed by OP.CurrencyToString(10). Zero means a plain
        /// "Cash:Cash". Unlike CashLikePayment, this does not record the check number.
        /// </summary>
        private CommandResult SRM_AddGift(decimal amount = 0)
        {
            if (amount != 0)
            {
                KeyboardData.Text = amount.ToString();
            }

            CommandHandlerBase cmd = new Payment();
            CopyInitialStateTo(cmd);
            cmd.InitiatingCommand.Number = this.SRM_GIFT;
            if (amount != 0)
            {
                cmd.InitiatingCommand.Arguments = String.Format("Cash:Cash $ {0}", OP.CurrencyToString(amount));
            }
            else
            {
                cmd.InitiatingCommand.Arguments = "Cash:Cash";
            }
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        /// <summary>
        /// An amount of zero means the full CS.GuestCheck.TotalDue. The operator is told the amount
        /// to enter and to charge a tip of $0.00. VISA_20.59, for example, passes 20.59m.
        /// </summary>
        private CommandResult SRM_AddVisa(int visaObjNum, decimal amount = 0)
        {
            if (amount == 0)
            {
                amount = CS.GuestCheck.TotalDue;
            }

            OP.ShowMessage(String.Format("{0}: Enter a payment of {1}; charged tip of $0.00", mTestName, OP.CurrencyToString(amount)));

            CommandHandlerBase cmd = new Payment();
            CopyInitialStateTo(cmd);
            cmd.InitiatingCommand.Number = visaObjNum;
            cmd.InitiatingCommand.Arguments = "CreditDebit:MCreditDebit CreditAuthAndPay";
            cmd.InitiatingCommand.Text = amount.ToString();
            KeyboardData.Text = amount.ToString();
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        private CommandResult SRM_AddDebit()
        {
            return CashLikePayment(this.SRM_DEBIT);
        }

        /// <summary>
        /// Reopens the check whose number an earlier payment, table or GC step stored in
        /// mCheckNumber. If nothing set it, "0" is passed.
        /// </summary>
        private CommandResult SRM_AdjustClosedCheck()
        {
            OP.ShowMessage(String.Format("Adjusting closed check {0}", mCheckNumber));

            CommandHandlerBase cmd = new AdjustClosedCheck();
            CopyInitialStateTo(cmd);
            cmd.InitiatingCommand.Text = mCheckNumber.ToString();
            KeyboardData.Text = mCheckNumber.ToString();
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        private CommandResult SRM_Service()
        {
            return SRM_Print_Service(this.SRM_SERVICE);
        }
        private CommandResult SRM_Print()
        {
            return SRM_Print_Service(this.SRM_PRINT);
        }

        /// <summary>
        /// Runs TenderMedia with the given object number. PRINT uses SRM_PRINT (default 50) and
        /// SERVICE uses SRM_SERVICE (default 49).
        /// </summary>
        private CommandResult SRM_Print_Service(long objNum)
        {
            CommandHandlerBase cmd = new TenderMedia();
            CopyInitialStateTo(cmd);
            cmd.InitiatingCommand.Number = objNum;
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        /// <summary>
        /// Picks the check back up by mCheckNumber, the number recorded when its table or check was
        /// opened.
        /// </summary>
        private CommandResult SRM_Pickup()
        {
            CommandHandlerBase cmd = new PickUpCheckByNumber();
            CopyInitialStateTo(cmd);
            cmd.InitiatingCommand.Text = mCheckNumber.ToString();
            // Blocks the calling thread for 3000 ms before the pickup runs.
            System.Threading.Thread.Sleep(3000);
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }

            // Totals are recalculated whether or not the pickup succeeded.
            CS.CalculateTotals();
            return result;
        }

        /// <summary>
        /// The loop leaves pmt, CS.CurrentParentItem and CS.CurrentChildItem on the last active
        /// payment. That payment is removed straight from the check detail, not through a void
        /// command handler. With no active payment the step returns Failure and RunSteps stops.
        /// </summary>
        private CommandResult SRM_VoidPayment()
        {
            CommandResult result = CommandResult.Success;
            DbTenderMediaDetail pmt = null;
            // get the last payment
            IList<DbTenderMediaDetail> payList = CS.GuestCheck.Detail.GetActivePaymentList();
            foreach (DbTenderMediaDetail cd in payList)
            {
                CS.CurrentParentItem = cd.DetailLink;
                CS.CurrentChildItem = cd.DetailLink;
                pmt = cd;
            }
            if (pmt == null)
            {
                result = CommandResult.Failure;
                return result;
            }
            CS.GuestCheck.Detail.RemoveItem(pmt);
            CS.CalculateTotals();
            return result;
        }

        /// <summary>
        /// Works like SRM_VoidPayment but on the active parent list. The last parent entry is
        /// removed, and an empty list returns Failure.
        /// </summary>
        private CommandResult SRM_VoidLast()
        {
            CommandResult result = CommandResult.Success;
            CheckDetailItem cd1 = null;
            // get the last item 
            IList<CheckDetailItem> pmtList = CS.GuestCheck.Detail.GetActiveParentList();
            foreach (CheckDetailItem cd in pmtList)
            {
                CS.CurrentParentItem = cd.DetailLink;
                CS.CurrentChildItem = cd.DetailLink;
                cd1 = cd;
            }
            if (cd1 == null)
            {
                result = CommandResult.Failure;
                return result;
            }
            CS.GuestCheck.Detail.RemoveItem(cd1);
            CS.CalculateTotals();
            return CommandResult.Success;
        }

        /// <summary>
        /// Sets CS.TF_TRANS_VOID. The scenarios turn it on around the item steps whose amounts they
        /// expect to be negative.
        /// </summary>
        private CommandResult SRM_TrVoidOn()
        {
            CS.TF_TRANS_VOID = true;
            return CommandResult.Success;
        }

        private CommandResult SRM_TrVoidOff()
        {
            CS.TF_TRANS_VOID = false;
            return CommandResult.Success;
        }
        /// <summary>
        /// Toggles CS.GuestCheck.Training. The training scenarios expect "F" as the second print
        /// string while it is set.
        /// </summary>
        private CommandResult SRM_TrainingOn()
        {
            CS.GuestCheck.Training = true;
            return CommandResult.Success;
        }

        private CommandResult SRM_TrainingOff()
        {
            CS.GuestCheck.Training = false;
            return CommandResult.Success;
        }
        /// <summary>
        /// Makes both tax rates CANADIAN. SRM_RunTest restores the types it saved before the steps
        /// ran.
        /// </summary>
        private CommandResult SRM_InclOn()
        {
            CS.TaxParm.Taxes.TaxRate[0].TaxType = ETaxType.CANADIAN;
            CS.TaxParm.Taxes.TaxRate[1].TaxType = ETaxType.CANADIAN;
            return CommandResult.Success;
        }

        /// <summary>
        /// Opens the check for a table. The current check number is recorded and appended to
        /// mCheckNumbers even when the handler fails, so T35 and T57 add second entries after the
        /// scenario's first table.
        /// </summary>
        private CommandResult SRM_Table(int number)
        {
            CommandHandlerBase cmd = new BeginCheckByTable();
            CopyInitialStateTo(cmd);
            BeginTableData btd = new BeginTableData();
            btd.TableData = number.ToString();
            cmd.InitiatingCommand.Data = btd;

            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            mCheckNumber = CS.GuestCheck.CheckNumber;
            mCheckNumbers.Add(CS.GuestCheck.CheckNumber);
            return result;
        }

        /// <summary>
        /// S1 and S2 only change the current seat. Items ordered after them go to that seat.
        /// </summary>
        private CommandResult SRM_Seat1()
        {
            CS.GuestCheck.SetCurrentSeat(1);
            return CommandResult.Success;
        }

        private CommandResult SRM_Seat2()
        {
            CS.GuestCheck.SetCurrentSeat(2);
            return CommandResult.Success;
        }

        /// <summary>
        /// Runs TaxExemptAll on the current check. SRM_RunTest calls TaxExempt.ResetAll afterwards.
        /// </summary>
        private CommandResult SRM_TaxExempt()
        {
            CommandHandlerBase cmd = new TaxExemptAll();
            CopyInitialStateTo(cmd);
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        /// <summary>
        /// Needs at least one entry in mCheckNumbers; with none, the List indexer throws
        /// ArgumentOutOfRangeException. In Tabl_211, entry 0 is the check opened for table 34.
        /// </summary>
        private CommandResult SRM_AddCheck()
        {
            OP.ShowMessage(String.Format("Enter the check number associated with table 34 {0}", mCheckNumbers[0]));

            CommandHandlerBase cmd = new AddTransferCheckByNumber();
            CopyInitialStateTo(cmd);
            cmd.InitiatingCommand.Text = mCheckNumbers[0].ToString();
            KeyboardData.Text = mCheckNumbers[0].ToString();
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        private CommandResult SRM_Duplicata()
        {
            return SRM_Reprint(true);
        }

        /// <summary>
        /// The reprint handler asks the Duplicata question itself. The message tells the operator
        /// which answer the expected print assumes: Yes for DUPLICATA, No for REPRINT.
        /// </summary>
        private CommandResult SRM_Reprint(bool duplicata = false)
        {
            CommandHandlerBase cmd = new ReprintPreviousClosedCheck();
            CopyInitialStateTo(cmd);
            OP.ShowMessage(duplicata ? "Answer Yes to the Duplicata prompt" : "Answer No to the Duplicata prompt");

            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        private CommandResult SRM_Discount_100()
        {
            return SRM_Discount(this.SRM_DISCOUNT_100);
        }

        private CommandResult SRM_Discount_50()
        {
            return SRM_Discount(this.SRM_DISCOUNT_50);
        }

        /// <summary>
        /// Runs Discount with the given object number, from either SRM_DISCOUNT_50 or
        /// SRM_DISCOUNT_100.
        /// </summary>
        private CommandResult SRM_Discount(long discountObjNum)
        {
            CommandHandlerBase cmd = new Discount();
            CopyInitialStateTo(cmd);
            cmd.InitiatingCommand.Number = discountObjNum;
            CommandResult result = cmd.Run();

            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            return result;
        }

        /// <summary>
        /// The new check's number is recorded like in SRM_Table, so a later PICKUP or ADJUST acts
        /// on it.
        /// </summary>
        private CommandResult SRM_BeginCheck()
        {
            CommandHandlerBase cmd = new BeginCheck();
            CopyInitialStateTo(cmd);
            CommandResult result = cmd.Run();
            if (result.IsFailed)
            {
                CopyFinalStateFrom(cmd);
                CS.GuestCheck.BegunAsFastTransaction = false;  // PCI
            }
            mCheckNumber = CS.GuestCheck.CheckNumber;
            mCheckNumbers.Add(CS.GuestCheck.CheckNumber);
            return result;
        }

        /// <summary>
        /// Being internal static, it holds one value shared by all instances. SRM_RunTest sets it
        /// to the running scenario's name and empties it once the comparison ends.
        /// </summary>
        internal static string SRM_TEST_NAME = string.Empty;
        /// <summary>
        /// Used in the card prompt. It is set per scenario and not cleared.
        /// </summary>
        private string mTestName = string.Empty;
        /// <summary>
        /// Check numbers in the order they were opened or recorded during one scenario. It is
        /// cleared at the start of each SRM_RunTest.
        /// </summary>
        List<int> mCheckNumbers = new List<int>();
        /// <summary>
        /// Prints captured by RunSteps in the order they occurred. SRM_RunTest compares them by
        /// position with the expected list.
        /// </summary>
        List<SRM_Print_Results> mPrintedList = new List<SRM_Print_Results>();
    }
}

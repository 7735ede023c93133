/*
 * Lets the user link a configured printer record to a Bluetooth device found by discovery, and
 * stores that link with a PIN. The constructor builds the printer list from database records.
 * Commands drive the page: DialogNext runs discovery and replaces the Bluetooth list, DialogOk
 * saves, and DialogCancel closes the page. Save works only after a discovery has run and a
 * Bluetooth entry has been picked, because the Bluetooth index starts at -1 and each discovery
 * resets it to -1.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.Operations.PrintingDiscovery
{
    class SelectPrinter : BaseOperations
    {
        /// <summary>
        /// This index is never set here, so it starts at 0; Save rejects it when it is negative or
        /// past the end of the list.
        /// </summary>
        public int MPrinterIndex { get; set; }
        public int BTPrinterIndex { get; set; }
        public List<MInfo> MPrinterEntries { get; protected set; }
        public List<BTInfo> BTPrinterEntries { get; protected set; }

        public SelectPrinter(OpsProcessor op, List<DbPrinter> listPrinters)
        {
            this.OpsProcessor = op;

            MPrinterEntries = new List<MInfo>();
            foreach(var printer in listPrinters)
            {
                MPrinterEntries.Add(new MInfo(printer.PrinterID, printer.ObjectNumber, printer.Name.GetString(op.CurrentLangId)));
            }

            BTPrinterEntries = new List<BTInfo>();
            // -1 means no device is selected, and Save refuses to go on until a device is chosen.
            BTPrinterIndex = -1;
        }

        public override string Title { get { return OP.Text.GetString(OpsText.EBTPrinterDiscoveryIds.Title); } }
        public override string SystemTemplate { get { return "Operations.PrintingDiscovery.SelectPrinter"; } }
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch(command.Command)
            {
                case OpsCommandType.DialogNext: Discover(); break;
                case OpsCommandType.DialogOk: Save(); break;
                case OpsCommandType.DialogCancel: ClosePage(); return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }

        protected void Discover()
        {
            try
            {
                List<BTInfo> list = new List<BTInfo>();
                Cursor.Current = Cursors.WaitCursor;
                string details;
                bool success = ElmetorDevicesBridge.BTDiscovery(out details);
                Cursor.Current = Cursors.Default;

                if (success && !string.IsNullOrEmpty(details))
                {
                    // The result is read as name;address pairs, so "A;01;B;02" gives two entries.
                    // Integer division drops a trailing unpaired piece.
                    string[] pieces = details.Split(';');
                    for (int i = 0; i < pieces.Length / 2; ++i)
                    {
                        list.Add(new BTInfo(pieces[i * 2], pieces[(i * 2) + 1]));
                    }
                }
                else
                {
                    // On failure or an empty result, the details are logged if present and an
                    // error is shown. The list below is still replaced, here with an empty one.
                    if(details != null) OpsLogger.LogAlways(string.Format("BT Discovery failure: {0}", details));
                    OP.ShowError(OpsText.EBTPrinterDiscoveryIds.NoPrintersFound);
                }

                // Replacing the list and resetting the index clears any earlier choice. The
                // notification lets bound views reload the list.
                BTPrinterEntries = list;
                BTPrinterIndex = -1;
                OnPropertyChanged("BTPrinterEntries");
            }
            catch(Exception e)
            {
                // The exception may have skipped the cursor reset after discovery, so the cursor
                // is restored here.
                Cursor.Current = Cursors.Default;
                OpsLogger.Log("Error in Bluetooth discovery", e);
                OP.ShowException(OP.Text.GetString(OpsText.EBTPrinterDiscoveryIds.ErrorOccured), e);
            }
        }

        public void Save()
        {
            if (MPrinterIndex < 0 ||
                MPrinterIndex >= MPrinterEntries.Count ||
                BTPrinterIndex < 0 ||
                BTPrinterIndex >= BTPrinterEntries.Count)
            {
                OpsProcessor.ShowError(OpsText.EBTPrinterDiscoveryIds.BadPrinter);
                return;
            }

            MInfo info = MPrinterEntries[MPrinterIndex];

            BTInfo bt = BTPrinterEntries[BTPrinterIndex];
            int pin;
            // The PIN must be between 0 and 9999; if the prompt fails or is cancelled, nothing is
            // saved.
            if (!OP.GetNumberFromUser(OpsText.EBTPrinterDiscoveryIds.Title, OpsText.EBTPrinterDiscoveryIds.EnterPin, 0, 9999, out pin))
                return;

            // D4 zero-pads the PIN, so a PIN of 42 is written as "address,0042".
            BTHelper.Add(info.ID, string.Format("{0},{1:D4}", bt.Address, pin));
            ClosePage();
        }
    }

    public class MInfo
    {
        public DbKey.PrinterID ID { get; protected set; }
        protected string m_strName;

        public MInfo(DbKey.PrinterID nID, int nObjNum, string strName)
        {
            ID = nID;
            // The display text is the object number and the name, for example "7 - Bar".
            m_strName = string.Format("{0} - {1}", nObjNum, strName);
        }

        public override string ToString()
        {
            return m_strName;
        }
    }

    public class BTInfo
    {
        public string Address { get; protected set; }

        protected string m_strName;

        /// <summary>
        /// The name comes first and the address second, matching the pair order parsed during
        /// discovery.
        /// </summary>
        public BTInfo(string strName, string strAddress)
        {
            m_strName = strName;
            Address = strAddress;
        }

        public override string ToString()
        {
            return m_strName;
        }
    }
}

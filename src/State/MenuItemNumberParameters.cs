/*
 * Carries the inputs for adding a menu item by number: object number, count, combo, price
 * override, lookup keys and command data. Each constructor fills a subset of them; the text form
 * parses the count and throws on bad text. CustomLevelsActive reports when no key identifies the
 * item, and DefintionSequence prefers an explicit sequence over the command data's.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using System.Text;

namespace Elmetor.Ops.State
{
    class MenuItemNumberParameters
    {
        public MenuItemNumberParameters()
        {
        }

        public MenuItemNumberParameters(int objectNumber)
        {
            ObjectNumber = objectNumber;
        }

        public MenuItemNumberParameters(int objectNumber, int count)
        {
            ObjectNumber = objectNumber;
            Count = count;
        }

         public MenuItemNumberParameters(int objectNumber, int count, int definitionSequence)
        {
            ObjectNumber = objectNumber;
            Count = count;
            this._definitionSequence = definitionSequence;
        }

		public MenuItemNumberParameters(int objectNumber, string countText, OpsProcessor opsProc)
        {
            ObjectNumber = objectNumber;
            // Null or empty text leaves Count at 0; otherwise, if CF.TryParse rejects the text, an
            // Exception carrying the operation-cancelled text is thrown.
            if (countText != null && countText.Length > 0)
            {
                if (!CF.TryParse(countText, out Count))
                    throw new Exception(opsProc.Text.GetString(OpsText.EErrorIds.operationCancelled));
            }
        }

		public bool CustomLevelsActive()
        {
            // True only when all three keys are unset, that is 0, 0 and null.
            return ObjectNumber == 0 && NluNumber == 0 && Barcode == null;
        }

        public int ObjectNumber;
        public int Count;
        public ComboMealParameters ComboMeal = new ComboMealParameters();
        internal decimal Price;
        internal bool OverridePrice;
        public bool IsSku;
        public long NluNumber;
        public DbBarcode Barcode;
        public bool ManuallyEntered;
        public int CondimentGroupOrComboSide;
        public MenuItemCommandData CommandData;
        private int _definitionSequence;
        internal int DefintionSequence
        {
            get
            {
                // A nonzero explicit sequence wins; otherwise CommandData is read, so it must be
                // non-null whenever _definitionSequence is 0; a result of 0 means neither source
                // has one.
                if(_definitionSequence != 0)
                {
                    return _definitionSequence;
                }
                else if(this.CommandData.DefinitionSequence != 0)
                {
                    return this.CommandData.DefinitionSequence;
                }
                return 0;
            }
           
        }

    }
}

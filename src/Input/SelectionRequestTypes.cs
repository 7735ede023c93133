/*
 * Builds numbered pick lists for selection prompts. SelectionRequest keeps its entries in a
 * dictionary keyed by number, and with the default SortedList-based SelectionRequestEntryList they
 * are ordered by number. It can also fill itself from data store tables for major groups, family
 * groups, revenue centers or menu item classes. Every Add overload ends in the four-argument Add,
 * which skips null text and duplicate numbers and remembers the first number added so that
 * PreSelectFirstEntry can mark it. CheckPromptSelectionRequest adds one flag, and
 * SelectionRequestEntry formats itself as "number - name".
 */
using System.Collections.Generic;
using System.Text;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.Input
{
    public class SelectionRequest : BaseInputRequest
    {
        #region Public members

        public IDictionary<long, SelectionRequestEntry> Entries;
        public SelectionRequestEntry SelectedEntry = null;

        public SelectionRequest() : base()
        {
            Entries = new SelectionRequestEntryList();
        }

        /// <summary>
        /// Uses the caller's dictionary as it is. Entries already in it never set the first-item
        /// marker, so PreSelectFirstEntry selects nothing until Add inserts a new number.
        /// </summary>
        public SelectionRequest(IDictionary<long, SelectionRequestEntry> entries) : base()
        {
            Entries = entries;
        }

        public SelectionRequest(DataStoreClient ds, OpsContext opsContext, SelectionRequestType selectionType) : base()
        {
            firstItem = REQ_NOT_DEFINED;
            ShowNumericButtons = true;
            Entries = new SelectionRequestEntryList();

            // A selection type not matched below leaves Entries empty.
            switch (selectionType)
            {
                case SelectionRequestType.MajorGroup:
                    foreach (DbMajorGroup r in ds.ReadAllMajorGroups())
                        Add(r.ObjectNumber, r.Name, r.MajGrpID);
                    break;

                case SelectionRequestType.FamilyGroup:
                    foreach (DbFamilyGroup r in ds.ReadAllFamilyGroups())
                        Add(r.ObjectNumber, r.Name, r.FamGrpID);
                    break;

                case SelectionRequestType.RevenueCenter:
                    {
                        // Reads the configurations once and reuses them for every hierarchy row.
                        List<DbRvcConfiguration> configs = ds.ReadRvcConfigurations();

                        foreach (DbVHierarchy r in ds.ReadAllVHierarchy())
                        {
                            foreach (DbRvcConfiguration config in configs)
                            {
                                if (config.RevCtrID == r.RevCtrID)
                                {
                                    Add(r.ObjectNumber, r.Name);
                                    // Stops at the first matching configuration, so a revenue
                                    // center with several configurations is added only once.
                                    break;
                                }
                            }
                        }
                    }
                    break;

                case SelectionRequestType.MenuItemClass:
                    {
                        List<DbMenuItemDefinition> menuItems = ds.ReadAllMenuItemDefinitions(opsContext.RvcID);
                        // Remembers the classes already read, so a class shared by many menu items
                        // is read and added once.
                        Dictionary<int, DbMenuItemClass> menuItemClassObjNums = new Dictionary<int, DbMenuItemClass>();

                        foreach (DbMenuItemDefinition menuItemClassDef in menuItems)
                        {
                            if (!menuItemClassObjNums.ContainsKey(menuItemClassDef.MenuItemClassObjNum))
                            {
                                DbMenuItemClass menuItemClass = ds.ReadMenuItemClassByNum(opsContext.RvcID, menuItemClassDef.MenuItemClassObjNum);

                                // Skips a class the store cannot find and does not remember it, so
                                // another item with the same class number triggers a fresh read.
                                if (menuItemClass != null)
                                {
                                    menuItemClassObjNums[menuItemClass.ObjectNumber] = menuItemClass;
                                    Add(menuItemClass.ObjectNumber, menuItemClass.Name, menuItemClass.MenuItemClassID);
                                }
                            }
                        }
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Scans the values one by one and returns the first entry with the number, or null when
        /// none matches; the dictionary key is not used for the lookup.
        /// </summary>
        public SelectionRequestEntry FindByNum(int number)
        {
            foreach (SelectionRequestEntry entry in Entries.Values)
            {
                if (entry.Number == number)
                    return entry;
            }
            return null;
        }

        public string ResourceName {get; set;}

        public string TemplateName {get; set;}

        public void Add(long number, ITranslatableString text,
                        long id, object data)
        {
            if (text != null)
            {
                SelectionRequestEntry entry = new SelectionRequestEntry();

                entry.Number = number;
                entry.Name = text;
                entry.ID = id;
                entry.Data = data;

                // A duplicate number is dropped without notice, and the entry first added under
                // that number stays.
                if (!Entries.ContainsKey(number))
                {
                    Entries.Add(number, entry);

                    // Records insertion order, not sort order: adding 30 and then 10 leaves
                    // firstItem at 30, even though a sorted list shows 10 first.
                    if (firstItem == REQ_NOT_DEFINED)
                        firstItem = number;
                }
            }
        }

        public void Add(long number, ITranslatableString text, long id)
        {
            if (text != null)
                Add(number, text, id, null);
        }

        public void Add(long number, ITranslatableString text)
        {
            if (text != null)
                Add(number, text, 0, null);
        }

        public void PreSelectFirstEntry()
        {
            if (firstItem != REQ_NOT_DEFINED)
            {
                if (Entries.ContainsKey(firstItem))
                {
                    this.SelectedEntry = this.Entries[firstItem];
                    // Stores the entry and also sets its flag, so both SelectedEntry and the entry
                    // itself show the choice.
                    this.SelectedEntry.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// The argument is the entry number used as the dictionary key, not a position in the list.
        /// </summary>
        public void SetPreSelectedItem(long itemIndex)
        {
            if (Entries.ContainsKey(itemIndex))
            {
                this.SelectedEntry = this.Entries[itemIndex];
                this.SelectedEntry.IsSelected = true;
            }
        }

        public void AddIfNotBlank(long number, ITranslatableString text, int langId)
        {
            if (text == null)
                return;

            // Checks for blank text only in the given language, so text that is blank there but
            // filled in another language is still skipped.
            if (StringUtils.IsBlank(text.GetString(langId)))
                return;

            Add(number, text, 0, null);
        }

        public bool ShowNumericButtons = true;
        public bool Select2LineItems { get; set; }

        private const int REQ_NOT_DEFINED = -1;
        private long firstItem = REQ_NOT_DEFINED;
    }

    /// <summary>
    /// Adds only the IsEntryRequired flag, which is false until set.
    /// </summary>
    public class CheckPromptSelectionRequest : SelectionRequest
    {
        #region Public members

        /// <summary>
        /// This property controls the behavior of the Enter Numbers option
        /// on the CheckPromptSelectionPage
        /// </summary>
        public bool IsEntryRequired
        {
            get
            {
                return this.isEntryRequired;
            }
            set
            {
                this.isEntryRequired = value;
            }
        }

        #endregion

        #region .Classic Option
        private bool isEntryRequired;
        #endregion
    }

    public class SelectionRequestEntry
    {
        public long Number {get; set;}

        public ITranslatableString Name {get; set;}

        public long ID {get; set;}

        public object Data {get; set;}

        public OpsRequest OpsRequest {get; set;}

        public bool IsSelected = false;

        public string CompareName;

        /// <summary>
        /// Produces the number, a spaced dash, then the name in the request's language; for
        /// example, 12 and "Soups" give "12 - Soups". Both Name and OpsRequest must be set, or this
        /// throws.
        /// </summary>
        public override string ToString()
        {
            return Number.ToString() + ' ' + '-' + ' ' + this.Name.GetString(this.OpsRequest.LanguageId);
        }
    }

    public class SelectionRequestEntryList : SortedList<long, SelectionRequestEntry>
    {
    }
}

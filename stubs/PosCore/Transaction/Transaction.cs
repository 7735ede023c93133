// Stand-in for the POS core transaction library: the signed-in employee's session and the workstation's transaction state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using ExtKey = Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
using Key = Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Transaction
{
    public class CreditCard
    {
    }

    /// <summary>
    /// The employee signed in: the employee record, class, privileges and, in the revenue center, operator and cashier.
    /// </summary>
    public class EmployeeSession
    {
        public DbEmployee Employee { get; set; }
        public DbEmployeeClass EmployeeClass { get; set; }
        public DbOperator Operator { get; set; }
        public DbCashier Cashier { get; set; }
        // Before anyone signs in the session grants no privileges (an empty set).
        public DbRolePrivilegeSet RolePrivileges { get; set; } = new DbRolePrivilegeSet();
        public bool ClockedIn { get; set; }
        public bool EmployeeTrainingMode { get; private set; }

        public bool EmployeeSignedIn
        {
            get { return Employee != null; }
        }

        public bool OperatorActive
        {
            get { return Operator != null; }
        }

        public bool CashierActive
        {
            get { return Cashier != null; }
        }

        public Key.EmployeeID EmployeeId
        {
            get { return Employee != null ? Employee.EmployeeID : new Key.EmployeeID(); }
        }

        public Key.CashierID CashierId
        {
            get { return Cashier != null ? Cashier.CashierID : new Key.CashierID(); }
        }

        public Key.OperatorID OperatorId
        {
            get { return Operator != null ? Operator.OperatorID : new Key.OperatorID(); }
        }

        public virtual ExtKey.EmployeeID EmployeeID
        {
            get { return Employee != null ? ExtKey.EmployeeID.FromValue(Employee.EmployeeID.Value) : new ExtKey.EmployeeID(); }
        }

        public virtual ExtKey.EmpClassID EmpClassID
        {
            get { return EmployeeClass != null ? ExtKey.EmpClassID.FromValue(EmployeeClass.EmpClassID.Value) : new ExtKey.EmpClassID(); }
        }

        public virtual ExtKey.CashierID CashierID
        {
            get { return Cashier != null ? ExtKey.CashierID.FromValue(Cashier.CashierID.Value) : new ExtKey.CashierID(); }
        }

        public virtual ExtKey.OperatorID OperatorID
        {
            get { return Operator != null ? ExtKey.OperatorID.FromValue(Operator.OperatorID.Value) : new ExtKey.OperatorID(); }
        }

        /// <summary>
        /// Reads the employee, the class and the privileges; false when there is no such employee.
        /// </summary>
        public bool ReadDefinitions(DataStoreClient dataStore, Key.EmployeeID employeeId)
        {
            Employee = dataStore.ReadEmployeeByID(employeeId);
            if (Employee == null)
            {
                return false;
            }
            EmployeeClass = dataStore.ReadEmployeeClassByID(Employee.EmpClassID);
            RolePrivileges = dataStore.ReadRolePrivilegesByEmployee(employeeId);
            return true;
        }

        /// <summary>
        /// Moves the session to another revenue center, with the employee's operator and cashier there.
        /// </summary>
        public void ChangeRvc(Key.RevCtrID revenueCenter, DbOperator op, DbCashier cashier)
        {
            RevenueCenter = revenueCenter;
            Operator = op;
            Cashier = cashier;
        }

        public Key.RevCtrID RevenueCenter { get; private set; }

        /// <summary>
        /// The employee works in training mode when put in training or when the employee class says so.
        /// </summary>
        public void DetermineEmployeeTrainingMode(DataStoreClient dataStore)
        {
            EmployeeTrainingMode = (Employee != null && Employee.Training) || (EmployeeClass != null && EmployeeClass.TrainingMode);
        }

        /// <summary>
        /// A bank entry is required when the operator's cash management needs a server bank and none is opened yet.
        /// </summary>
        public bool BankEntryRequired(DataStoreClient dataStore)
        {
            return Operator != null && Operator.ServerBankingTemplateObjNum != 0 && Cashier == null;
        }
    }

    /// <summary>
    /// The definitions a transaction at this workstation works with: workstation, property, revenue center, taxes,
    /// currency, languages, tables and courses, and the employee session and posting interface.
    /// </summary>
    public class TransactionState
    {
        public EmployeeSession EmployeeSession { get; set; }
        public PostingInterface PostingInterface { get; set; }

        public DbWorkstation UwsDef { get; set; }
        public DbPropertyParameter PropertyParm { get; set; }
        public DbPropertyDescriptor PropertyDesc { get; set; }
        public DbRevenueCenterParameter RvcParm { get; set; }
        public DbRevenueCenterDescriptor RvcDesc { get; set; }
        public DbRvcConfiguration RvcConfig { get; set; }
        public DbTaxParameters TaxParm { get; set; }
        public DbCurrencyParameters CurrencyParm { get; set; }
        public DbLanguages Languages { get; set; }
        public Dictionary<int, DbDiningTable> TableDefs { get; private set; }
        public Dictionary<int, DbDiningCourse> DiningCourseDefs { get; private set; }
        public CultureInfo TransCultureInfo { get; set; }
        public DbServiceCharge AutoSvcDef { get; set; }
        public RvcMenuLevels RvcMenuLevels { get; private set; }
        private DataStoreClient mDataStore;

        public bool OperationsActive { get; set; }
        public bool RepeatingCommand { get; set; }
        public int CheckResult { get; set; }
        public bool TrainingModeActive { get; set; }
        public int BaseCurrencyDP { get; set; }
        public Key.RevCtrID RvcId { get; private set; }

        public TransactionState()
        {
            EmployeeSession = new EmployeeSession();
            TableDefs = new Dictionary<int, DbDiningTable>();
            RvcMenuLevels = new RvcMenuLevels();
            DiningCourseDefs = new Dictionary<int, DbDiningCourse>();
            TransCultureInfo = CultureInfo.CurrentCulture;
        }

        public Key.WorkstationID WorkstationId
        {
            get { return UwsDef != null ? UwsDef.WorkstationID : new Key.WorkstationID(); }
        }

        public Key.EmployeeID EmployeeId
        {
            get { return EmployeeSession != null && EmployeeSession.Employee != null ? EmployeeSession.Employee.EmployeeID : new Key.EmployeeID(); }
        }

        public int EmployeeLanguageId
        {
            get
            {
                if (EmployeeSession != null && EmployeeSession.Employee != null && (int)EmployeeSession.Employee.LangID != 0)
                {
                    return (int)EmployeeSession.Employee.LangID;
                }
                return UwsDef != null ? (int)UwsDef.LangID : 0;
            }
        }

        /// <summary>
        /// The revenue center in use; 0 before one is read.
        /// </summary>
        public int GetRvcIdSafe()
        {
            return RvcId;
        }

        /// <summary>
        /// Reads the workstation-wide definitions (workstation, languages, currency, property, taxes), then those of its default revenue center.
        /// </summary>
        public void InitializeDefinitions(DataStoreClient dataStore, Key.WorkstationID workstationId)
        {
            UwsDef = dataStore.ReadWorkstationByID(workstationId);
            Languages = dataStore.ReadLanguages();
            CurrencyParm = dataStore.ReadCurrencyParameter();
            BaseCurrencyDP = CurrencyParm != null && CurrencyParm.BaseCurrency != null ? CurrencyParm.BaseCurrency.ScaleFactor : 2;
            PropertyParm = dataStore.ReadPropertyParameter();
            PropertyDesc = dataStore.FirstIn<DbPropertyDescriptor>(null) ?? new DbPropertyDescriptor();
            TaxParm = dataStore.FirstIn<DbTaxParameters>(null);
            if (UwsDef != null)
            {
                RefreshDefinitions(dataStore, workstationId, UwsDef.DefaultRevCtrID);
            }
        }

        /// <summary>
        /// Reads the definitions of a revenue center: its parameters, descriptors, configuration and dining tables.
        /// </summary>
        public void RefreshDefinitions(DataStoreClient dataStore, Key.WorkstationID workstationId, Key.RevCtrID revCtrId)
        {
            RvcId = revCtrId;
            mDataStore = dataStore;
            RvcMenuLevels.Load(dataStore, RvcId);
            RvcParm = dataStore.ReadRevenueCenterParameter(revCtrId);
            RvcDesc = dataStore.ReadRevenueCenterDescriptors(RvcId);
            RvcConfig = dataStore.ReadRvcConfigurationByID(revCtrId);
            TableDefs.Clear();
            foreach (DbDiningTable table in dataStore.ReadAllDiningTables(revCtrId))
            {
                TableDefs[table.ObjectNumber] = table;
            }
            DiningCourseDefs.Clear();
            int course = 1;
            foreach (DbDiningCourse c in dataStore.ReadAllDiningCourses())
            {
                DiningCourseDefs[course++] = c;
            }
        }

        /// <summary>
        /// The team of the object number in the revenue center in use; null where none.
        /// </summary>
        public DbTeamDef LookupTeamByObjectNumberAtCAPPerRvc(int objectNumber)
        {
            return mDataStore == null ? null : mDataStore.ReadAllTeamsFilteredPerRVC(RvcId).FirstOrDefault(t => t.ObjectNumber == objectNumber);
        }

        /// <summary>
        /// Ends the transaction: when signing out the employee session starts over empty (no employee signed in).
        /// </summary>
        public void Clear(bool signOut)
        {
            CheckResult = 0;
            RepeatingCommand = false;
            if (signOut)
            {
                EmployeeSession = new EmployeeSession();
            }
        }
    }

    /// <summary>
    /// The menu levels of the revenue center (main, sub and custom levels, each with its entries).
    /// </summary>
    public class RvcMenuLevels
    {
        private readonly List<DbMenuLevel> mLevels = new List<DbMenuLevel>();

        public List<DbMenuLevel> MenuLevels
        {
            get { return mLevels; }
        }

        public void Load(DataStoreClient dataStore, int revenueCenterId)
        {
            mLevels.Clear();
            mLevels.AddRange(dataStore.AllIn<DbMenuLevel>(revenueCenterId));
        }

        /// <summary>
        /// The menu level of the object number; null where none.
        /// </summary>
        public DbMenuLevel Read(int number)
        {
            return mLevels.FirstOrDefault(l => l.ObjectNumber == number);
        }

        public DbMenuLevel ReadMain()
        {
            return mLevels.FirstOrDefault(l => l.MenuLevelType == MenuLevelType.Main);
        }

        public DbMenuLevel ReadSub()
        {
            return mLevels.FirstOrDefault(l => l.MenuLevelType == MenuLevelType.Sub);
        }

        public DbMenuLevel ReadCurrentSubLevel()
        {
            return ReadSub();
        }
    }
}

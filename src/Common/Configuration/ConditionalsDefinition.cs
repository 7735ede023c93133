/*
 * Describes the conditions that can gate configuration entries, and tests one of them against the
 * live context. The list constructor adds an optional Default entry, then either a sign-in set or
 * a larger general set, each with a field, key, lookup and display text. TestConditional is static
 * and needs no list instance: it reads one integer from the OpsContext for the named field and
 * checks it against a range list built from the configured value.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.Common.Configuration
{
    public class ConditionalsDefinition
    {
        public string Field { get; set; }
        public string DisplayName { get; set; }
        public string KeyName { get; set; }
        public string Lookup { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    public class ConditionalsDefinitionList : List<ConditionalsDefinition>
    {
        // isSignIn determines which set of conditionals to use
        public ConditionalsDefinitionList(bool includeDefault, bool isSignIn)
        {
            // Default is always first when included, so positions shift by one between lists built
            // with and without it. With both flags true the list holds seven entries; with
            // isSignIn false and includeDefault true it holds thirteen.
            if (includeDefault)
                Add("Default");

            if (isSignIn)
            {
                Add("RevenueCenter");
                Add("Property");
                Add("Workstation");
                Add("WorkstationClass");
                Add("OCB");
                Add("TillAssigned");
            }
            else
            {
                Add("EmployeeClass");
                Add("RevenueCenter");
                Add("Property");
                Add("Workstation");
                Add("WorkstationClass");
                // MainLevel and SubLevel are the only entries whose Lookup differs from Field and
                // KeyName.
                Add("MainLevel", "MainMenuLevel");
                Add("SubLevel", "SubMenuLevel");
                Add("ServingPeriod");
                Add("OrderType");
                Add("VisualState");
                Add("OCB");
                Add("TillAssigned");
            }
        }

        /// <summary>
        /// Returns the Field values in list order, not the DisplayName text that ToString gives.
        /// </summary>
        public string[] ToStringArray()
        {
            string[] properties = new string[Count];
            for (int i = 0; i < Count; i++)
            {
                properties[i] = this[i].Field;
            }
            return properties;
        }

        public static bool IsDefaultCondition(string fieldName)
        {
            return fieldName == "Default";
        }

        public static bool TestConditional(OpsContext opsContext, string fieldName, string fieldValue)
        {
            // Return false for any errors so if will never be given
            if (opsContext == null || String.IsNullOrEmpty(fieldName) || String.IsNullOrEmpty(fieldValue))
                return false;

            // -1 is the no-value marker. It stays -1 for an unrecognized fieldName, and
            // TillAssigned maps false or null to it. Those cases, and any context value that is
            // itself -1, all return false.
            int opsContextValue = -1;
            switch (fieldName)
            {
                // Default matches without a range check, but only after the null and empty checks
                // above, so an empty fieldValue still gives false.
                case "Default":
                    return true;
                case "EmployeeClass":
                    opsContextValue = opsContext.TransEmployeeClassNumber;
                    break;
                case "RevenueCenter":
                    opsContextValue = opsContext.RvcNumber;
                    break;
                case "Property":
                    opsContextValue = int.Parse(opsContext.PropertyNumber);
                    break;
                case "Workstation":
                    opsContextValue = opsContext.WorkstationNumber;
                    break;
                case "WorkstationClass":
                    opsContextValue = opsContext.WorkstationClass;
                    break;
                case "MainLevel":
                    opsContextValue = opsContext.MainMenuLevelIndex;
                    break;
                case "SubLevel":
                    opsContextValue = opsContext.SubMenuLevelIndex;
                    break;
                case "ServingPeriod":
                    opsContextValue = int.Parse(opsContext.ServingPeriodNumber);
                    break;
                case "OrderType":
                    opsContextValue = opsContext.OrderTypeNumber;
                    break;
                case "VisualState":
                    opsContextValue = opsContext.VisualState;
                    break;
                case "OCB":
                    opsContextValue = opsContext.CurrentOrderConfirmationBoard;
                    break;
                case "TillAssigned":
                    // An assigned till becomes 1, so a configured value covering 1 matches only
                    // workstations with a till assigned.
                    opsContextValue = opsContext.TillAssignedToWorkstation == true ? 1 : -1;
                    break;
            }

            if (opsContextValue == -1)  // Error, unknown fieldName or value
                return false;

            NumberRangeList valueList = new NumberRangeList(fieldValue);
            return valueList.Contains(opsContextValue);
        }

        /// <summary>
        /// Field and KeyName both take text, and DisplayName is built from text, not from emc. The
        /// inner Add(cond) resolves to the inherited List Add, not to these private overloads.
        /// </summary>
        private void Add(string text, string emc)
        {
            ConditionalsDefinition cond = new ConditionalsDefinition();
            cond.Field = text;
            cond.Lookup = emc;
            cond.KeyName = text;
            cond.DisplayName = TranslatedText.FixifyName(text);

            Add(cond);
        }

        private void Add(string text)
        {
            Add(text, text);
        }

        /// <summary>
        /// Linear search on exact, case-sensitive Field equality. It returns the first match, or
        /// null when none matches.
        /// </summary>
        public ConditionalsDefinition Find(string field)
        {
            foreach (var cd in this)
            {
                if (cd.Field == field)
                    return cd;
            }
            return null;
        }
    }
}

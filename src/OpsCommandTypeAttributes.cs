using System;

namespace Elmetor.Ops
{
    internal class InternalOpsCommandTypeAttribute : Attribute
    {
        /// <summary>
        /// Gives a readable label instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return "Internal";
        }
    }

    public class OpsCommandNotUserConfigurableAttribute : Attribute
    {
        public override string ToString()
        {
            return "Not User Configurable";
        }
    }

    /// <summary>
    /// Ops Commands that would appear in the dropdown list within the Key Replace UI of EMC. 
    /// </summary>
    public class OpsCommandAttributeAttribute : Attribute
    {
        #region properties
        /// <summary>
        /// Commands that need to contain a field
        /// </summary>
        public CommandCategory CommandCategory;
        /// <summary>
        /// Enum of required fields that are to be populated for each command
        /// </summary>
        public RequiredField RequiredField;
        /// <summary>
        /// Enum of allowed fields - Fields that are allowed but not required for the command.
        /// </summary>
        public AllowedField AllowedField;
        /// <summary>
        /// Name of EMC class that will handle the validation of associated ops command. 
        /// </summary>
        public string EmcLookup;
        #endregion

        /// <summary>
        /// RequiredField and AllowedField stay at their enum defaults, and EmcLookup stays null.
        /// </summary>
        public OpsCommandAttributeAttribute(CommandCategory category)
        {
            this.CommandCategory = category;
        }

        public OpsCommandAttributeAttribute(CommandCategory category, RequiredField required, AllowedField allowed)
        {
            this.CommandCategory = category;
            this.RequiredField = required;
            this.AllowedField = allowed;
        }

        public OpsCommandAttributeAttribute(CommandCategory category, RequiredField required, AllowedField allowed, string emcLookup)
        {
            this.CommandCategory = category;
            this.RequiredField = required;
            this.AllowedField = allowed;
            EmcLookup = emcLookup;
        }
    }



    /// <summary>
    /// Left at Type 0 and Number 0 by the parameterless constructor, which makes OpsCommandManager
    /// key the command by its own enum value.
    /// </summary>
    public class OpsCommandLegacyKeyCodeAttribute : Attribute
    {
        public int Type;
        public int Number;

        public OpsCommandLegacyKeyCodeAttribute() { }

        /// <summary>
        /// Always a function key. In the two-argument form below, the function number comes first
        /// and the type second, the reverse of the field order.
        /// </summary>
        public OpsCommandLegacyKeyCodeAttribute(int function)
        {
          Type = (int)KeyReplaceTypeId.FuncKey;     // CS S908163-002 always a function key
          Number = function;
        }

        public OpsCommandLegacyKeyCodeAttribute(int function, int type)
        {
            Type = type;
            Number = function;
        }
    }

    /// <summary>
    /// Range 0, the default, means an exact key. Any other value makes ProcessFunctionKey decode
    /// Number, and makes ProcessFunctionOpsCommand add Number to the command's value.
    /// </summary>
    public class OpsLegacyFunctionKeyCodeAttribute : Attribute
    {
        public int Range;

        public OpsLegacyFunctionKeyCodeAttribute() { }

        public OpsLegacyFunctionKeyCodeAttribute(int range)
        {
            Range = range;
        }
    }

    /// <summary>
    /// Carries no data. Marked commands are collected in NotSupportedInSmallScreensList when
    /// OpsCommandManager initializes.
    /// </summary>
    public class NotSupportedForSmallScreens : Attribute
    {
        public NotSupportedForSmallScreens() { }
    }

	/// <summary>
	/// Attribute to Decorate Commands that are not callable on an overlapping Thread
	/// </summary>
	public class OpsCommandNonReentrantAttribute : Attribute
	{
		/// <summary>
		/// Marked commands are registered in NonReentrantCommandExecuting with false when
		/// OpsCommandManager initializes.
		/// </summary>
		public OpsCommandNonReentrantAttribute() { }
	}

    public class AllowOnPopupCondimentOrderer: Attribute
    {
        /// <summary>
        /// Carries no data. Marked commands are collected in AllowedOnPopupCondimentOrdererList.
        /// </summary>
        public AllowOnPopupCondimentOrderer() { }
    }

    #region Ops Command Field Usage Attributes

    /// <summary>
    /// Provides a description of OPS command's field usage
    /// </summary>
    internal class OpsCommandFieldUsageAttribute : System.Attribute
    {
        internal string Field { get; private set; }
        internal string Description { get; private set; }
        /// <summary>
        /// Field names an OpsCommand member as a plain string fixed by each subclass below, so
        /// renaming that member means changing the string too.
        /// </summary>
        internal OpsCommandFieldUsageAttribute(string field, string description)
        {
            Field = field;
            Description = description;
        }
    }

    internal class OpsCommandUsesNumberFieldAttribute : OpsCommandFieldUsageAttribute
    {
        internal OpsCommandUsesNumberFieldAttribute(string description)
            : base("Number", description)
        { }
    }

    internal class OpsCommandUsesIndexFieldAttribute : OpsCommandFieldUsageAttribute
    {
        internal OpsCommandUsesIndexFieldAttribute(string description)
            : base("Index", description)
        { }
    }

    internal class OpsCommandUsesTextFieldAttribute : OpsCommandFieldUsageAttribute
    {
        internal OpsCommandUsesTextFieldAttribute(string description)
            : base("Text", description)
        { }
    }

    internal class OpsCommandUsesArgumentsFieldAttribute : OpsCommandFieldUsageAttribute
    {
        internal OpsCommandUsesArgumentsFieldAttribute(string description)
            : base("Arguments", description)
        { }
    }

    internal class OpsCommandUsesSenderFieldAttribute : OpsCommandFieldUsageAttribute
    {
        internal OpsCommandUsesSenderFieldAttribute(string description)
            : base("Sender", description)
        { }
    }

    internal class OpsCommandUsesDataFieldAttribute : OpsCommandFieldUsageAttribute
    {
        internal OpsCommandUsesDataFieldAttribute(string description)
            : base("Data", description)
        { }
    }
    #endregion
}

/*
 * Defines two attributes that are read through reflection: a data-free marker for delegates,
 * classes and interfaces, and a command description that may be placed several times on one class.
 * Each CommandHandlerAttribute constructor chains to a shorter one, so every value is assigned in
 * exactly one place and the properties stay fixed after construction.
 */
using System;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops
{
    /// <summary>
    /// Marks a type whose methods are not part of the interface extension applications program
    /// against.
    /// </summary>
    [AttributeUsage(AttributeTargets.Delegate | AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
    public class APIIgnoreMethodsAttribute : Attribute
    {
    }

    /// <summary>
    /// Describes a command handler to the configuration: its category and command name, the
    /// system and user interface it is for, how and where it is shown, where it may be started
    /// from, its parameter, its prompt and its order priority. Parts left out keep their
    /// default (zero) value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class CommandHandlerAttribute : Attribute
    {
        /// <summary>
        /// Base constructor every overload ends at; it leaves Source, CoreParam, SystemType, UIType
        /// and Priority at their enum default and Prompt at null.
        /// </summary>
        public CommandHandlerAttribute(CommandCategory category, string name, EDisplayType displayType, EUIIndex uiIndex)
        {
            Category = category;
            Name = name;
            DisplayType = displayType;
            UIIndex = uiIndex;
        }

        /// <summary>
        /// Each following overload adds one or two trailing values to one before it.
        /// </summary>
        public CommandHandlerAttribute(CommandCategory category, string name, EDisplayType displayType, EUIIndex uiIndex, ECommandSource source)
            : this(category, name, displayType, uiIndex)
        {
            Source = source;
        }

        public CommandHandlerAttribute(CommandCategory category, string name, EDisplayType displayType, EUIIndex uiIndex, ECommandSource source, ECoreParam coreParam)
            : this(category, name, displayType, uiIndex, source)
        {
            CoreParam = coreParam;
        }

        /// <summary>
        /// Only overloads that reach this one set Prompt; the others leave the nullable Prompt
        /// null, which readers can tell apart from a prompt whose enum value is zero.
        /// </summary>
        public CommandHandlerAttribute(CommandCategory category, string name, EDisplayType displayType, EUIIndex uiIndex, ECommandSource source, ECoreParam coreParam, EPromptsIds prompt)
            : this(category, name, displayType, uiIndex, source, coreParam)
        {
            Prompt = prompt;
        }

        /// <summary>
        /// Chains to the overload without a prompt, so Prompt stays null; UIType is assigned after
        /// the chained body runs.
        /// </summary>
        public CommandHandlerAttribute(CommandCategory category, string name, EUIType uiType, EDisplayType displayType, EUIIndex uiIndex, ECommandSource source, ECoreParam coreParam)
            : this(category, name, displayType, uiIndex, source, coreParam)
        {
            UIType = uiType;
        }

        public CommandHandlerAttribute(CommandCategory category, string name, EUIType uiType, EDisplayType displayType, EUIIndex uiIndex, ECommandSource source, ECoreParam coreParam, EPromptsIds prompt)
            : this(category, name, displayType, uiIndex, source, coreParam, prompt)
        {
            UIType = uiType;
        }

        /// <summary>
        /// Builds on the UIType-with-prompt overload, so all values except SystemType are set.
        /// </summary>
        public CommandHandlerAttribute(CommandCategory category, string name, EUIType uiType, EDisplayType displayType, EUIIndex uiIndex, ECommandSource source, ECoreParam coreParam, EPromptsIds prompt, OrderPriority priority)
            : this(category, name, uiType, displayType, uiIndex, source, coreParam, prompt)
        {
            Priority = priority;
        }

        /// <summary>
        /// SystemType can only be set together with a prompt, and never together with UIType or
        /// Priority, since no overload takes both.
        /// </summary>
        public CommandHandlerAttribute(CommandCategory category, string name, ESystemType systemType, EDisplayType displayType, EUIIndex uiIndex, ECommandSource source, ECoreParam coreParam, EPromptsIds prompt)
            : this(category, name, displayType, uiIndex, source, coreParam, prompt)
        {
            SystemType = systemType;
        }

        /// <summary>
        /// Private setters keep every value fixed once the constructor has run.
        /// </summary>
        public CommandCategory Category { get; private set; }

        public string Name { get; private set; }

        public ESystemType SystemType { get; private set; }

        public EUIType UIType { get; private set; }

        public EDisplayType DisplayType { get; private set; }

        public EUIIndex UIIndex { get; private set; }

        public ECommandSource Source { get; private set; }

        public ECoreParam CoreParam { get; private set; }

        /// <summary>
        /// Nullable: null means no prompt was given.
        /// </summary>
        public EPromptsIds? Prompt { get; private set; }

        public OrderPriority Priority { get; private set; }
    }
}

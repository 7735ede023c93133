/*
 * Builds a text report of the form-management listeners behind the UI content stack and shows it
 * in an exception dialog. RunCommand reads private fields by reflection to reach each form manager
 * on the control stack, then hands that manager's listener collection to GetListeners.
 * GetListeners appends one line per listener and recurses into the nested form managers that
 * controllers hold, adding one more dash per level. IsFormManagementController decides which
 * listeners get that recursion, and all output accumulates in one StringBuilder passed down the
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace Elmetor.Ops.CommandHandlers
{
    class CmdDevGlenn : CommandHandlerBase
    {
        /// <summary>
        /// does not require a check and overrides default behavior.
        /// </summary>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// does not require a check and overrides default behavior.
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Sets the conditions on when the command is allowed.
        /// </summary>
        /// <returns>Success or appropriate error.</returns>
        protected override CommandResult AllowCommand()
        {
            // No state checks are made, so together with the two overrides above the report can be
            // produced with no employee and no transaction.
            return CommandResult.Success;
        }


        /// <summary>
        /// Executes the commands logic. 
        /// </summary>
        /// <returns>Success or appropriate error.</returns>
        protected override CommandResult RunCommand()
        {
            OP.ApplicationContext.GetContainer();
            // The content dictionary is keyed by name, and its UI content stack entry is the root
            // of the walk; a null dictionary leaves the report empty.
            Dictionary<string, object> dictionary = OP.ApplicationContext.GetContent();

            StringBuilder sb = new StringBuilder();
            if (dictionary != null)
            {
                if (dictionary["UI Content Stack"] != null)
                {
                    // m_ControlStack is a private instance field, so it is read by reflection; if
                    // the runtime type has no such field, the walk stops and an empty report is
                    // shown.
                    FieldInfo fi = dictionary["UI Content Stack"].GetType().GetField("m_ControlStack", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (fi != null)
                    {
                        var formmanagers = fi.GetValue(dictionary["UI Content Stack"]) as System.Collections.IEnumerable;
                        if (formmanagers != null)
                        {
                            foreach (object o in formmanagers)
                            {
                                fi = o.GetType().GetField("_FormManagementListeners", BindingFlags.Instance | BindingFlags.NonPublic);
                                if (fi != null)
                                {
                                    var fmlColl = fi.GetValue(o) as System.Collections.IEnumerable;
                                    if (fmlColl != null)
                                    {
                                       GetListeners(fmlColl, sb, "-");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The report is shown through the exception dialog by wrapping the text as the message
            // of a new Exception, and it is displayed even when nothing was found.
            OP.ShowException("Form Management Listeners...", new Exception(sb.ToString()));

            return CommandResult.Success;
        }

        private void GetListeners(System.Collections.IEnumerable fmlArray, StringBuilder sb, string indent)
        {
            foreach (object obj in fmlArray)
            {
                object fmlObj = obj;
                // Listeners may be held directly or through a WeakReference, so the live target is
                // unwrapped before its type is read.
                if (obj is WeakReference)
                {
                    // A collected weak reference yields a null Target; such entries are skipped.
                    fmlObj = ((WeakReference)obj).Target;
                    if (fmlObj == null)
                    {
                        continue;
                    }
                }
                Type type = fmlObj.GetType();
                sb.Append(indent);
                // When the listener exposes a public IsActive property, its value is cast to bool
                // and active listeners are tagged "(Active)".
                PropertyInfo pi = type.GetProperty("IsActive");
                if (pi != null)
                {
                    sb.Append(type.FullName);
                    if ((bool)pi.GetValue(fmlObj, null))
                    {
                        sb.AppendLine(" (Active) ");
                    }
                }
                else
                {
                    sb.AppendLine(type.FullName);
                }
                // A controller owns a nested form manager whose listeners are listed beneath it
                // with one more dash, so "-" becomes "--".
                if (IsFormManagementController(type))
                {
                    indent += "-";
                    FieldInfo fi = type.GetField("_formManager", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (fi != null)
                    {
                        object formmanager = fi.GetValue(fmlObj);
                        if (formmanager != null)
                        {
                            MethodInfo mi = formmanager.GetType().GetMethod("FormManagementListeners");
                            if (mi != null)
                            {
                                var fmlColl = mi.Invoke(formmanager, null) as System.Collections.IEnumerable;
                               GetListeners(fmlColl, sb, indent);
                            }
                        }
                    }
                }
            }
        }

        private bool IsFormManagementController(Type type)
        {
            // Interfaces are matched by their full-name string rather than by type, so a
            // controller is recognised from its implemented interface list alone.
            foreach (Type iface in type.GetInterfaces())
            {
                if (iface.IsInterface)
                {
                    if (iface.FullName == "Elmetor.OpsUI.IFormManagementController")
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}

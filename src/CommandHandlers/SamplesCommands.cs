/*
 * Groups small utility commands that run with no employee and no transaction: an enter key that
 * signs in when nobody is signed in, a page redraw, and a pair of commands that switch language
 * translation off or on. The translation pair share one base class, and its abstract Disabled
 * property is their only difference.
 */
namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Emulates a quickkey pressed command that is always allowed.
    /// </summary>
    class EnterKey : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            // Do we need to emulate a SIGN IN?
            if(OP.OpsContext.EmployeeSignedIn == false)
            {
                // A sign-in command is sent through the processor only when no employee is signed
                // in. With someone signed in, the key does nothing and succeeds.
                OpsCommand command = new OpsCommand();
                command.Command = OpsCommandType.SignIn;
                OP.ProcessCommand(command);
            }
            return CommandResult.Success;
        }
    }

    /// <summary>
    /// Reload the page content
    /// </summary>
    class RedrawPageContent : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            OP.ApplicationContext.ReloadPageContent();
            return CommandResult.Success;
        }
    }

    /// <summary>
    /// Base for disabling or enabling language translation
    /// </summary>
    abstract class EnableDisableLanguageTranslationBase : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        protected abstract bool Disabled
        {
            // True in DisableLanguageTranslation and false in EnableLanguageTranslation.
            // RunCommand reads it both to set the mode and to word the message.
            get;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            // The mode is set first. The operator then sees 'Translation has been disabled.' or
            // 'Translation has been enabled.', and ClearCaches(false) runs before the page content
            // is reloaded.
            OP.ApplicationContext.SetNoTranslationMode(Disabled);

            string displayValue = Disabled ? "disabled" : "enabled";
            string message = "Translation has been {0}.";
            OP.ShowMessage(string.Format(message, displayValue));

            OP.ClearCaches(false);
            OP.ApplicationContext.ReloadPageContent();

            return CommandResult.Success;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    class DisableLanguageTranslation : EnableDisableLanguageTranslationBase
    {
        /// <summary>
        /// 
        /// </summary>
        protected override bool Disabled
        {
            get { return true; }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    class EnableLanguageTranslation : EnableDisableLanguageTranslationBase
    {
        /// <summary>
        /// 
        /// </summary>
        protected override bool Disabled
        {
            get { return false; }
        }
    }


}

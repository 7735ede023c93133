/*
 * A read-only page whose title and text come from a TextBoxModel, with the Upload command passed
 * on to that model.
 */
namespace Elmetor.Ops.PMC.Support.Generic
{
    class FixedTextBoxDisplay : BaseForm
    {
        TextBoxModel _Model;
        public override string Title
        {
            get
            {
                return _Model.GetTitle();
            }
        }
        public string Text
        {
            get
            {
                return _Model.GetText();
            }
        }
        internal FixedTextBoxDisplay( TextBoxModel model )
            : base()
        {
            _Model = model;
        }
        /// <summary>
        /// Upload is the only command acted on; every command, handled or not, returns Success.
        /// </summary>
        public override CommandResult HandleCommand( OpsCommand command )
        {
            if ( command.Command == OpsCommandType.Upload )
            {
                _Model.Upload();
                return CommandResult.Success;
            }

            return CommandResult.Success;
        }
    }
}
